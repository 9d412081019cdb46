/*
 * Turns platform push payloads into PushMessageReceivedEvent objects and raises them as domain
 * events after a short batching delay. Each payload starts its own coroutine. The coroutine parses
 * the "Message" JSON, parks the event in _pendingMessages by uuid, waits three frames, then
 * dispatches and clears every pending event, including those parked by other coroutines.
 * HandleRemoteNotification drops repeated uuids and pushes that are not for the logged-in user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Cymetec;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client {
    [RegisteredSingleton]
    public class RemoteNotificationManager : MonoBehaviour {
        /// <summary>
        /// Uuids already dispatched. The set is emptied once it holds more than 1000 entries, after
        /// which an earlier uuid would be dispatched again.
        /// </summary>
        private readonly HashSet<string> _handledMessageUuids = new HashSet<string>();
        /// <summary>
        /// Shared by every running coroutine. It keeps at most one event per uuid, and null and
        /// empty uuids share the empty key, so only the last of those survives.
        /// </summary>
        private readonly Dictionary<string, PushMessageReceivedEvent> _pendingMessages = new Dictionary<string, PushMessageReceivedEvent>();

        private void Awake() {
            CommonServiceFactory.Register(this);
        }

        private void Start() {
            // Payloads from this handler count as user interaction and those from
            // OnNotificationReceived do not. The flag becomes IsFromAppOpen on the event.
            CymetecPlatform.Instance.OnRemoteNotificationDataReceived += payload => {
                StartCoroutine(HandleRemoteNotificationDeferred(payload, true));
            };
            CymetecPlatform.Instance.OnNotificationReceived += payload => {
                StartCoroutine(HandleRemoteNotificationDeferred(payload, false));
            };
            CymetecPlatform.Instance.SetReadyForRemoteNotificationData();
        }

        /// <summary>
        /// Returns null, after logging, when the payload has no "Message" entry or parsing throws.
        /// A null entry throws on ToString and is caught the same way. It also returns null when
        /// the JSON deserializes to null.
        /// </summary>
        private PushMessageReceivedEvent BuildEvent(Dictionary<string, object> payload, Boolean isUserInteraction) {
            PushMessageReceivedEvent ret = null;
            object messageObj = null;
            if (payload.TryGetValue("Message", out messageObj)) {
                try {
                    var message = JsonConvert.DeserializeObject<PushMessage>(messageObj.ToString());
                    if(message != null) {
                        ret = new PushMessageReceivedEvent() {
                            Message = message,
                            IsFromAppOpen = isUserInteraction
                        };
                    }
                } catch(Exception e) {
                    Debug.LogWarning("RemoteNotificationManager failed to parse push notification into a message: " + e.Message);
                }
            }
            else {
                Debug.Log("Ignoring remote notif data received without any Message object in it");
            }
            return ret;
        }

        private IEnumerator HandleRemoteNotificationDeferred(Dictionary<string, object> payload, Boolean isUserInteraction) {
            var evt = BuildEvent(payload, isUserInteraction);
            if (evt != null) {
                var shouldDefer = true;
                // When an event with the same non-empty uuid is already pending, a new OS
                // notification is dropped but a user-interaction event replaces it. Example: an OS
                // notice followed by app-open data for one uuid leaves the app-open event, and the
                // reverse order leaves it too.
                if (!String.IsNullOrEmpty(evt.Message.Uuid)) {
                    PushMessageReceivedEvent oldEvt = null;
                    if(_pendingMessages.TryGetValue(evt.Message.Uuid, out oldEvt)) {
                        // If the new push is a notification from the OS, and the old push is already here...
                        if(!isUserInteraction) {
                            // Ignore this notification so we don't get two at the same time
                            shouldDefer = false;
                        }
                    }
                }
                if(shouldDefer) {
                    // A null uuid is stored under the empty key, because Dictionary keys cannot be null.
                    _pendingMessages[evt.Message.Uuid ?? string.Empty] = evt;
                }
            }
            else {
                Debug.LogWarning("Remote notification wasn't a parsable message");
            }
            // Wait a few frames so if there are other message types (Canvas Backup), we can send both updates at once.
            for (var i = 0; i < 3; ++i) {
                yield return null;
            }
            // Send & clear the pending messages
            foreach (var kv in _pendingMessages) {
                HandleRemoteNotification(kv.Value);
            }
            _pendingMessages.Clear();
        }

        private void HandleRemoteNotification(PushMessageReceivedEvent evt) {
            if (!_handledMessageUuids.Contains(evt.Message.Uuid)) {
                if (_handledMessageUuids.Count > 1000) {
                    _handledMessageUuids.Clear();
                }
                // The uuid is recorded before the login and recipient checks, so a push rejected
                // by them is not reconsidered if the same uuid arrives again before the set is
                // emptied.
                _handledMessageUuids.Add(evt.Message.Uuid);

                var userService = CommonServiceFactory.GetService<UserService>();
                if (!userService.IsLoggedIn) {
                    Debug.LogWarning("RemoteNotificationManager ignoring push because the user isn't logged in");
                    return;
                }
                if (evt.Message.RecipientId != userService.User.Id) {
                    Debug.LogWarning("RemoteNotificationManager ignoring push because the recipient is not the logged in user");
                    return;
                }

                DomainEvents.Raise(evt);
            }
        }
    }
}
