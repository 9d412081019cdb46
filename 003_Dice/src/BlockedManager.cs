/*
 * Keeps the signed-in user's block list in memory, saves it to a local cache file and refreshes it
 * from the server. Start waits until services are initialized and authentication is ready, stores
 * the user id, then loads the cached list. The cache callback then requests the list from the
 * server. A successful result replaces the list contents, raises a change notification for
 * BlockList and rewrites the cache. BlockBuddy and RemoveBuddy queue server requests and, on
 * success, fetch the whole list again rather than editing it locally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using UnityEngine;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;

[RegisteredSingleton]
public class BlockedManager : PropertyNotifyingMonoBehaviour
{
    /// <summary>
    /// Assigned only in Start, so a block or unblock request made before Start resumes sends the
    /// default value 0.
    /// </summary>
    private int _userId;
    /// <summary>
    /// Starts as an empty list rather than null, so BlockList and IsUserBlocked work before any
    /// load; the cache load may later replace the instance itself.
    /// </summary>
    private List<BlockListItem> _blockedUsers = new List<BlockListItem>();

    private void Awake()
    {
        // Registering in Awake lets other components find this manager through the service factory
        // as early as possible.
        CommonServiceFactory.Register(this);
    }

    private System.Collections.IEnumerator Start()
    {
        AuthenticationManager authManager = 
            CommonServiceFactory.GetService<AuthenticationManager>();
        // WaitWhile re-checks the lambda every frame, so the coroutine resumes on the first frame
        // where services are initialized and the auth manager reports ready.
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
        UserService userService = CommonServiceFactory.GetService<UserService>();
        _userId = userService.User.Id;
        LoadCachedBlockList();
    }

    public IEnumerable<BlockListItem> BlockList
    {
        get
        {
            if (_blockedUsers != null)
            {
                // Sorts the stored list in place on every enumeration, so the list later written
                // to the cache is in name order too. Because this is an iterator, the sort runs
                // when enumeration begins, not when the property is read.
                _blockedUsers.Sort((a, b) => a.Name.CompareTo(b.Name));
                foreach (BlockListItem item in _blockedUsers)
                {
                    yield return item;
                }
            }
        }
    }

    private string CachedBlockListFilename
    {
        get { return Path.Combine(IOUtility.PersistentDataPath, "BlockList-v2.dat"); }
    }

    private void HandleBlockListResponse(List<BlockListItem> data)
    {
        // Clears and refills the existing list instead of replacing it; a null payload leaves the
        // list empty, and that empty list is what gets notified and cached.
        _blockedUsers.Clear();
        if (data != null)
        {
            foreach (var item in data)
            {
                _blockedUsers.Add(item);
            }
        }

        RaisePropertyChanged("BlockList");
        LocalStorage.SaveObjectAsync(CachedBlockListFilename, _blockedUsers);
    }

    private void LoadCachedBlockList()
    {
        // When no cached list comes back the current empty list is kept. The server fetch is
        // started inside the callback, so it waits for the cache read to finish.
        LocalStorage.GetObjectAsync<List<BlockListItem>>(CachedBlockListFilename, cachedList =>
        {
            if (cachedList != null)
            {
                _blockedUsers = cachedList;
            }

            UpdateBlockList();
        });
    }

    private void UpdateBlockList()
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .GetBlockList(_userId, response =>
            {
                // A null response, an error or missing Data leaves the current list and cache as
                // they are; a response with no error but null Data is dropped without any log.
                if (response == null || response.Error != null || response.Data == null)
                {
                    if (response == null)
                    {
                        Debug.LogWarning("GetBlockList response is null!");
                    }
                    else if (response.Error != null)
                    {
                        Debug.LogWarning("Failed to get block list for user: " + response.Error);
                    }
                }
                else
                {
                    HandleBlockListResponse(response.Data.Items);
                }
            });
        NetworkService.QueueNetworkRequest(request);
    }

    public void BlockBuddy(string buddyName)
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .BlockBuddy(_userId, buddyName, response =>
            {
                if (response.Error != null)
                {
                    // Error code 2001 is handled as the already-blocked case; every other error is
                    // shown as a user-not-found message, whatever its actual cause.
                    if (response.Error.ErrorCode == 2001)
                    {
                        var blockAlertEvent = new AlertEvent();
                        blockAlertEvent.Title = LocalizationManager.GetString("BlockBuddyTwiceError",
                            "User Already Blocked",
                            "Shown as the title of a popup message when a buddy is trying to be blocked twice");
                        blockAlertEvent.Message = string.Format(
                            LocalizationManager.GetString("BlockBuddyTwiceErrorMessage",
                                "You have already blocked {0}.",
                                "Shown as the body of a popup message when the user attempts to block a buddy that is already blocked"),
                            buddyName);
                        DomainEvents.Raise(blockAlertEvent);
                    }
                    else
                    {
                        var blockAlertEvent = new AlertEvent();
                        blockAlertEvent.Title = LocalizationManager.GetString("BlockBuddyError", "User Not Found",
                            "Shown as the title of a popup message when there's an error trying to add a buddy to the block list");
                        blockAlertEvent.Message = string.Format(
                            LocalizationManager.GetString("BlockBuddyErrorMessage",
                                "We could not find a user named: {0}. \n Please check spelling and try again.",
                                "Shown as the body of a popup message when there's an error trying to add a buddy to the block list"),
                            buddyName);
                        DomainEvents.Raise(blockAlertEvent);
                    }
                }
                else
                {
                    // On success the user sees a confirmation and the list is fetched again, so
                    // the new entry appears only after that second request returns.
                    var blockAlertEvent = new AlertEvent();
                    blockAlertEvent.Title = LocalizationManager.GetString("BlockBuddySuccess", "Block Successful",
                        "Shown as the title of a popup message when there's success trying to add a buddy to the block list");
                    blockAlertEvent.Message = string.Format(
                        LocalizationManager.GetString("BlockBuddySuccessrMessage",
                            "You have successfully blocked {0}.",
                            "Shown as the body of a popup message when there's success trying to add a buddy to the block list"),
                        buddyName);

                    DomainEvents.Raise(blockAlertEvent);
                    UpdateBlockList();
                }
            });
        NetworkService.QueueNetworkRequest(request);
    }

    /// <summary>
    /// Unblocks by numeric id, unlike BlockBuddy which takes a name; failures are only logged, with
    /// no alert shown.
    /// </summary>
    public void RemoveBuddy(long buddyId)
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .UnblockBuddy(_userId, buddyId, response =>
            {
                if (response.Error != null)
                {
                    Debug.LogError("Failed to unblock buddy for user: " + response.Error);
                }
                else
                {
                    UpdateBlockList();
                }
            });
        NetworkService.QueueNetworkRequest(request);
    }

    public bool IsUserBlocked(int id)
    {
        // Checks only the local list, so the answer reflects the last cache load or server
        // response. Example: after BlockBuddy succeeds but before the refetch returns, this still
        // returns false for that user.
        return _blockedUsers != null && _blockedUsers.Any(x => x.Id == id);
    }
}
