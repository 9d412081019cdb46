/*
 * Keeps the player's aid inbox and the actions on it: it lists entries, sends aid back through the
 * Facebook gift dialog and the game server, and accepts incoming aid. RefreshGiftsList fills
 * _aidList with received, requested and invitable entries, and records the received ones in
 * _receivedAids. Every action updates these lists in its network callback and then raises property
 * changes so bound views redraw. Aid is sent in two steps: the gift dialog must succeed before
 * SendAid is queued with the dialog's request id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using TorneVik.Dice.Common;
using System.Collections;
using System.Text;

public class AidViewModel : RentaFen.ViewModel {

  private bool _isLoaded;
  /// <summary>
  /// Holds every entry the view shows; it is cleared before each reload, so a failed load leaves it
  /// empty.
  /// </summary>
  private List<BaseAidInboxEntry> _aidList = new List<BaseAidInboxEntry>();
  /// <summary>
  /// Only entries from AidReceived, so IsReceivedAid can tell incoming aid apart from requests.
  /// </summary>
  private HashSet<BaseAidInboxEntry> _receivedAids = new HashSet<BaseAidInboxEntry>();

  public IEnumerable<BaseAidInboxEntry> AidInbox { get { return this._aidList.AsEnumerable<BaseAidInboxEntry>(); } }

  /// <summary>
  /// Needs at least two entries: with one entry the button stays hidden, with two it shows.
  /// </summary>
  public bool ShowAcceptAllButton { get { return this.IsLoaded && this._aidList.Count > 1; } }
  /// <summary>
  /// True only after a load with zero entries, so the notice does not flash while a request is
  /// pending.
  /// </summary>
  public bool ShowEmptyNotice { get { return this.IsLoaded && this._aidList.Count < 1; } }
  public bool IsLoaded { get { return this._isLoaded; } }

  public AidViewModel() {
  }
  /// <summary>
  /// Registers this instance as a service and links a Facebook disconnect to emptying the inbox.
  /// </summary>
  private void OnLoaded() {
    CommonServiceFactory.Register<AidViewModel>(this);
    this._isLoaded = false;

    DomainEvents.RegisterDomainEventHandler<FacebookDisconnectedEvent>((FacebookDisconnectedEvent evt) => {
      this.ClearGiftsList();
    });
  }

  protected override void OnEnable() {
    base.OnEnable();
    this.RefreshGiftsList();
  }

  public void NavigateBack() {
    CommonServiceFactory.GetService<RootViewStack>().Pop(null);
  }

  public void RefreshView() {
    this.RefreshGiftsList();
  }

  protected override void Start() {
    base.Start();
    this.RefreshGiftsList();
  }

  /// <summary>
  /// Counts as a finished load with no entries, so ShowEmptyNotice becomes true.
  /// </summary>
  private void ClearGiftsList() {
    this._aidList.Clear();
    this._isLoaded = true;

    this.RaisePropertyChanged("IsLoaded", this.IsLoaded);
    this.RaisePropertyChanged("AidInbox", this.AidInbox);
    this.RaisePropertyChanged("ShowAcceptAllButton", this.ShowAcceptAllButton);
    this.RaisePropertyChanged("ShowEmptyNotice", this.ShowEmptyNotice);
  }

  public void RefreshGiftsList() {
    // Reset without a change notice; the notice is raised when the load finishes.
    this._isLoaded = false;

    // Without a Facebook connection no request is made and the inbox shows as empty.
    if (CommonServiceFactory.GetService<FacebookManager>().IsConnected == false) {
      this.ClearGiftsList();
    } else {
      var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetAidInbox(true, 
        delegate(Response<AidInboxResponse> response) {
          this._aidList.Clear();

          if (response.Error != null) {
            var alert = new AlertEvent();
            alert.Title = LocalizationManager.GetString("GetAidInboxErrorTitle", "Sorry!", "Shown when attempting to get the contents of a users aid inbox.");
            alert.Message = LocalizationManager.GetString("GetAidInboxErrorMessage", "We ran into an error while trying to acces your aid inbox. Please try again in a moment.", "Shown when attempting to get the contents of a users aid inbox.");
            DomainEvents.Raise(alert);
          } else {
            // The three server lists are joined in order (received, requested, invitable); a null
            // list adds nothing.
            this._aidList.AddRange(response.Data.AidReceived.NullSafeEnumerable<AidInboxEntry>().Cast<BaseAidInboxEntry>());
            this._aidList.AddRange(response.Data.AidRequested.NullSafeEnumerable<AidInboxEntry>().Cast<BaseAidInboxEntry>());
            this._aidList.AddRange(response.Data.InvitableAidRequested.NullSafeEnumerable<InvitableAidInboxEntry>().Cast<BaseAidInboxEntry>());
            // Rebuilt only on success; on error _receivedAids keeps the previous load's entries.
            this._receivedAids.Clear();
            if(response.Data.AidReceived != null)
            {
              foreach(var receivedAid in response.Data.AidReceived)
              {
                this._receivedAids.Add(receivedAid);
              }
            }
          }

          // Reached on error as well, so an error alert is followed by an empty, loaded inbox.
          this._isLoaded = true;
          this.RaisePropertyChanged("IsLoaded", this.IsLoaded);
          this.RaisePropertyChanged("AidInbox", this.AidInbox);
          this.RaisePropertyChanged("ShowAcceptAllButton", this.ShowAcceptAllButton);
          this.RaisePropertyChanged("ShowEmptyNotice", this.ShowEmptyNotice);
        });

      NetworkService.QueueNetworkRequest(request);
    }
  }

  /// <summary>
  /// Membership check against the set filled by the last successful load.
  /// </summary>
  public bool IsReceivedAid(BaseAidInboxEntry entry) {
    return this._receivedAids.Contains(entry);
  }

  /// <summary>
  /// Sends aid back to the sender first, then accepts the entry's own request by its
  /// FacebookRequestId.
  /// </summary>
  public void ReceiveAidAndSend(BaseAidInboxEntry userInfo) {
    this.HelpAndAsk(userInfo);

    // The callback guards against a null response; other callbacks in this class do not.
    var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().AcceptAid(new string[] { userInfo.FacebookRequestId },
    delegate(Response<AcceptAidResults> response) {
      if(response == null) {
        Debug.LogWarning("Null response from accept aid");
      } else if(response.Error != null) {
        Debug.LogError("Error while accepting aid: " + response.Error);
      } else {
        this._receivedAids.Remove(userInfo);
      }
      // Cleared on every outcome, including errors, and an inventory refresh is queued afterwards.
      userInfo.CommodityCredit = null;

      NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<InventoryService>().UpdateInventory(error => {}, NetworkRequestPriority.Normal));
    });
    NetworkService.QueueNetworkRequest(request);
  }

  /// <summary>
  /// Chooses the friend id by entry type; for an entry of neither type the helper is called with no
  /// request id and returns without sending.
  /// </summary>
  public void HelpAndAsk(BaseAidInboxEntry userInfo) {
    string facebookFriendId = string.Empty;
    if (userInfo is InvitableAidInboxEntry) {
      facebookFriendId = (userInfo as InvitableAidInboxEntry).FriendFacebookInviteToken;
    } else if (userInfo is AidInboxEntry) {
      facebookFriendId = (userInfo as AidInboxEntry).FriendFacebookUserId;
    } else {
      this.HelpAndAskHelper(userInfo, null);
      return;
    }

    CommonServiceFactory.GetService<FacebookManager>().SendGiftMessage(new string[] { facebookFriendId },
      delegate(IAppRequestResult result) {
        // A successful dialog carries its RequestID into the server call; an error shows an alert;
        // a cancel ends quietly.
        if (string.IsNullOrEmpty(result.Error) && result.Cancelled == false) {
          this.HelpAndAskHelper(userInfo, result.RequestID);
        } else if (result.Cancelled == false) {
          HelpAndAskFailureMessage();
        }
      }
    );
  }

  private void HelpAndAskFailureMessage() {
    var alert = new AlertEvent();
    alert.Title = LocalizationManager.GetString("HelpAndAskErrorTitle", "Sorry!", "The title of a popup message that's shown when the user encounters a server error while trying to help and ask for aid.");
    alert.Message = LocalizationManager.GetString("HelpAndAskErrorMessage", "There was an error while sending aid. Please try again soon.", "The message of a popup message that's shown when the user encounters a server error while trying to help and ask for aid.");
    DomainEvents.Raise(alert);
  }

  /// <summary>
  /// Queues SendAid for one friend and removes that entry from the inbox once the server accepts
  /// it.
  /// </summary>
  private void HelpAndAskHelper(BaseAidInboxEntry userInfo, string requestId) {
    string friendFacebookId = null;

    if (userInfo is AidInboxEntry) {
      friendFacebookId = (userInfo as AidInboxEntry).FriendFacebookUserId;
    } else if (userInfo is InvitableAidInboxEntry) {
      friendFacebookId = (userInfo as InvitableAidInboxEntry).FriendFacebookInviteToken;
    } else {
      return;
    }

    var loadingMessage = LocalizationManager.GetString("HelpAndAskLoadingPopup", "Sending Aid...", "The message of a popup message that's shown when the");
    // The popup stays up until the callback releases it, on success or error alike.
    var sendLoadingPopup = new IndeterminateOperationPopup(loadingMessage);

    var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().SendAid(new string[] { friendFacebookId }, requestId,
      delegate(Response<FacebookClientRequestsResponse> sendAidResponse) {
        sendLoadingPopup.ReleaseReservation();

        if (sendAidResponse.Error != null) {
          HelpAndAskFailureMessage();
        } else {
          // Only this entry is removed; IsLoaded is left as it is, so the counts behind both flags
          // come from the shorter list.
          this._aidList.Remove(userInfo);
          this.RaisePropertyChanged("AidInbox", this.AidInbox);
          this.RaisePropertyChanged("ShowAcceptAllButton", this.ShowAcceptAllButton);
          this.RaisePropertyChanged("ShowEmptyNotice", this.ShowEmptyNotice);
        }
      });

    NetworkService.QueueNetworkRequest(request);
  }

  /// <summary>
  /// Sends aid to every listed friend in one gift dialog and one server call.
  /// </summary>
  public void SendAll() {
    List<string> requestIds = new List<string>();
    // Reads AidInbox at the moment SendAll runs; entries of neither known type give no id, so
    // three entries with one unknown type yield two ids.
    foreach (var entry in AidInbox)
    {
      string id = null;

      InvitableAidInboxEntry invitableAidEntry = entry as InvitableAidInboxEntry;
      AidInboxEntry aidEntry = entry as AidInboxEntry;

      if (invitableAidEntry != null) {
        id = invitableAidEntry.FriendFacebookInviteToken;
      } else if (aidEntry != null) {
        id = aidEntry.FriendFacebookUserId;
      }

      if (id != null) {
        requestIds.Add(id);
      }
    }

    // With no ids, no dialog opens and nothing is sent.
    if (requestIds.Count > 0) {
      CommonServiceFactory.GetService<FacebookManager>().SendGiftMessage(requestIds.ToArray(),
        delegate(IAppRequestResult result) {
          // A cancelled or failed dialog ends here without an alert.
          if (result != null
            && string.IsNullOrEmpty(result.Error)
            && result.Cancelled == false) {
            // All ids share the single request id returned by the dialog.
            var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().SendAid(requestIds.ToArray(), result.RequestID,
              delegate(Response<FacebookClientRequestsResponse> sendAidResponse) {
                if (sendAidResponse.Error != null) {
                  HelpAndAskFailureMessage();
                } else {
                  // On success the whole inbox is cleared, not only the entries that had ids.
                  this._aidList.Clear();
                  this.RaisePropertyChanged("AidInbox", this.AidInbox);
                  this.RaisePropertyChanged("ShowAcceptAllButton", this.ShowAcceptAllButton);
                  this.RaisePropertyChanged("ShowEmptyNotice", this.ShowEmptyNotice);
                }
              });

            NetworkService.QueueNetworkRequest(request);
          }
        });
    }
  }

  /// <summary>
  /// Accepts every entry in one request, applies the rewards to the local inventory, and then sends
  /// aid to every entry through SendAll.
  /// </summary>
  public void AcceptAll() {
    var sendAidLoadingPopup = new IndeterminateOperationPopup(LocalizationManager.GetString("HelpAndAskLoadingPopup", "Sending Aid...", "The message of a popup message that's shown when the"));

    // Takes every entry's request id, whatever its type.
    var acceptUserAidRequestIds = this.AidInbox.Select(a => a.FacebookRequestId).ToArray();

    var acceptRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().AcceptAid(acceptUserAidRequestIds,
      delegate(Response<AcceptAidResults> response) {
        sendAidLoadingPopup.ReleaseReservation();

        if (response.Error != null) {
          var alert = new AlertEvent();
          alert.Title = LocalizationManager.GetString("AcceptAllAidErrorTitle", "Sorry!", "The title of a popup message that's shown when the user encounters a server error while trying to accept all aid in the aid inbox");
          alert.Message = LocalizationManager.GetString("AcceptAllAidErrorMessage", "There was an error while accepting your aid requests. Please try again soon.", "The message of a popup message that's shown when the user encounters a server error while trying to accept all aid in the aid inbox");
          DomainEvents.Raise(alert);
        } else {
          // Missing data leaves the list as it is and shows no alert.
          if (response.Data != null
            && response.Data.Results != null) {
            var inventory = CommonServiceFactory.GetService<InventoryService>();
            // Each reward in each result changes the local inventory by its quantity, with no wait
            // for an inventory refresh.
            foreach (var aid in response.Data.Results.Values) {
              foreach (var reward in aid.Rewards) {
                inventory.AdjustInventoryLocally(reward.CommodityKey, reward.Quantity);
              }
            }

            this._aidList.Clear();
            this.RaisePropertyChanged("AidInbox", this.AidInbox);
            this.RaisePropertyChanged("ShowAcceptAllButton", this.ShowAcceptAllButton);
            this.RaisePropertyChanged("ShowEmptyNotice", this.ShowEmptyNotice);
          }
        }
      });

    NetworkService.QueueNetworkRequest(acceptRequest);

    // Runs straight after the accept request is queued, so it reads the entries the list holds at
    // that point.
    SendAll();
  }
}
