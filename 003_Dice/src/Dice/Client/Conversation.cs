/*
 * Keeps one chat conversation per game id in a static cache and mirrors its messages locally. The
 * constructor seeds the message list and an ID set that filters out duplicates. It also subscribes
 * to push messages, so a new-message push for the same game triggers DownloadMessages. Downloaded
 * batches go through ReceiveMessages, which merges them, sorts by CreatedDate and raises
 * ChatMessagesReceivedEvent. SendMessage and ClearMessages change the local state only inside
 * their server callbacks, and they raise the same event.
 */
using System;
using System.Collections.Generic;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Networking;
using UnityEngine;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client
{
    public class Conversation
    {
        /// <summary>
        /// Keyed by GameId. Nothing in this class removes entries, so each cached conversation and
        /// its push handler stay reachable as long as this dictionary does.
        /// </summary>
        private static Dictionary<string, Conversation> _conversations = new Dictionary<string, Conversation>();

        private List<MessageDto> _messages;
        private string _gameId;
        private int _recipientId;
        private string _opponentName;
        /// <summary>
        /// Mirrors the IDs held in _messages so duplicates from overlapping downloads, pushes and
        /// sends are skipped. It must be cleared together with _messages, as ClearMessages does.
        /// </summary>
        private HashSet<long> _existingMessageIds;

        /// <summary>
        /// Private, so instances come only from GetForGame. Without an OpponentPlayer, _recipientId
        /// stays 0 and _opponentName stays null, and those values are used by every later request
        /// and by BlockUser.
        /// </summary>
        private Conversation(Game game, IList<MessageDto> messages = null)
        {
            _existingMessageIds = new HashSet<long>();

            _gameId = game.GameId;
            if (game.OpponentPlayer != null)
            {
                _recipientId = game.OpponentPlayer.UserId;
                _opponentName = game.OpponentPlayer.DisplayName;
            }

            _messages = (messages != null) ? new List<MessageDto>(messages) : new List<MessageDto>();
            foreach (var msg in _messages)
                _existingMessageIds.Add(msg.MessageId);

            // Each construction adds one handler that captures this instance. The handler reacts
            // only to MessageNew pushes for this GameId, fetching messages newer than the last one
            // held.
            DomainEvents.RegisterDomainEventHandler<PushMessageReceivedEvent>(
                (evt) =>
                {
                    if (evt.Message.Type == PushMessageType.MessageNew && evt.Message.GameId == _gameId)
                        DownloadMessages();
                });
        }



        /// <summary>
        /// Returns the cached conversation for game.GameId, creating it on first use. The messages
        /// argument is used only on that first creation and is ignored once the conversation
        /// exists.
        /// </summary>
        public static Conversation GetForGame(Game game, IList<MessageDto> messages = null)
        {
            Conversation convo = null;
            if (!_conversations.TryGetValue(game.GameId, out convo))
            {
                convo = new Conversation(game, messages);
                _conversations[game.GameId] = convo;
            }
            return convo;
        }

        public List<MessageDto> Messages { get { return _messages; } }

        /// <summary>
        /// If beforeDate is null, download most recent batch of messages after
        /// the currently saved view of conversation. If beforeDate is not null,
        /// download older batch of messages before beforeDate.
        /// </summary>
        /// <param name="onComplete">callback after downloading messages</param>
        public void DownloadMessages(DateTime? beforeDate = null, Action onComplete = null)
        {
            var request = new MessageConversationRequest
            {
                GameId = _gameId,
                SenderUserId = UserService.Instance.User.Id,
                RecipientUserId = _recipientId
            };
            // beforeDate takes precedence. For example, if the last held message has ID 42 and no
            // beforeDate is given, the request sends AfterId = 42. If beforeDate is set, AfterId
            // stays unset and an older page is requested. With no messages and no date, neither is
            // set.
            if (beforeDate.HasValue)
            {
                request.BeforeDate = beforeDate;
            }
            else if (MostRecentMessage != null)
            {
                request.AfterId = MostRecentMessage.MessageId;
            }


            // onComplete runs after a null response, an error or success alike, so callers are
            // always released but are not told whether the download failed.
            NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetMessage(_gameId, request,
                (response) =>
                {
                    if (response == null)
                    {
                        Debug.LogError("Null response for chat GetMessages request");
                    }
                    else if (response.Error != null)
                    {
                        Debug.LogWarning("Could not get messages: " + response.Error);
                    }
                    else if (response.Data.Messages.NullSafeCount() > 0)
                    {
                        ReceiveMessages(response.Data.Messages);
                    }

                    if (onComplete != null)
                        onComplete();
                }
            ));
        }

        /// <summary>
        /// Merges a batch by MessageId and skips IDs already held, so overlapping downloads do no
        /// harm. Sorting and the event happen once per batch, and only when something new arrived.
        /// A null newMessages throws at the foreach.
        /// </summary>
        public void ReceiveMessages(IList<MessageDto> newMessages)
        {
            bool messageAdded = false;
            foreach (var message in newMessages)
            {
                if (!_existingMessageIds.Contains(message.MessageId))
                {
                    _messages.Add(message);
                    _existingMessageIds.Add(message.MessageId);
                    messageAdded = true;
                }
            }

            if (messageAdded)
            {
                // Sorts ascending, so index 0 is the oldest message and the last index is the
                // newest. List.Sort is not stable, so messages with equal CreatedDate may swap
                // places.
                _messages.Sort((a, b) => { return DateTime.Compare(a.CreatedDate, b.CreatedDate); });

                ChatMessagesReceivedEvent evt = new ChatMessagesReceivedEvent();
                evt.GameId = _gameId;
                DomainEvents.Raise(evt);
            }
        }

        /// <summary>
        /// Sends to this game's opponent. If the returned ID was already added, for example by a
        /// push-triggered download, HashSet.Add returns false and the message is neither added nor
        /// announced again. onComplete receives the error, whether it is null or not.
        /// </summary>
        public void SendMessage(string content, Action<Error> onComplete = null)
        {
            SendMessage(_gameId, _recipientId, content, (err, dto) =>
            {
                if (dto != null && _existingMessageIds.Add(dto.MessageId))
                {
                    // Add message to conversation right away instead of waiting for message received
                    // notification, which doesn't work offline.
                    _messages.Add(dto);

                    ChatMessagesReceivedEvent evt = new ChatMessagesReceivedEvent();
                    evt.GameId = _gameId;
                    DomainEvents.Raise(evt);
                }

                if (onComplete != null)
                    onComplete(err);
            });
        }

        /// <summary>
        /// Asks the server to clear messages up to its approximate current time. The local list and
        /// the ID set are emptied only on success, so a failed call leaves the view unchanged.
        /// </summary>
        public void ClearMessages(Action onComplete = null)
        {
            var request = new MessagesUpdateRequest
            {
                GameId = _gameId,
                RecipientId = _recipientId,
                Cutoff = NetworkService.ApproximateServerTime,
                UnreadCount = 0
            };

            NetworkService.QueueNetworkRequest( CommonServiceFactory.GetService<DiceNetworkRequestFactory>().ClearMessages(_gameId, request,
                (response) =>
                {
                    // As in DownloadMessages, a null response is checked before reading
                    // Error.
                    if (response == null)
                    {
                        Debug.LogError("Null response for chat ClearMessages request");
                    }
                    else if (response.Error != null)
                    {
                        Debug.LogWarning("Could not clear messages: " + response.Error);
                    }
                    else
                    {
                        _messages.Clear();
                        _existingMessageIds.Clear();

                        ChatMessagesReceivedEvent evt = new ChatMessagesReceivedEvent();
                        evt.GameId = _gameId;
                        DomainEvents.Raise(evt);
                    }

                    if (onComplete != null)
                        onComplete();
                }
            ));
        }

        /// <summary>
        /// Blocks by display name, not by user ID; if the game had no opponent, the name passed is
        /// null.
        /// </summary>
        public void BlockUser()
        {
            CommonServiceFactory.GetService<BlockedManager>().BlockBuddy(_opponentName);
        }

        /// <summary>
        /// Falls back to DateTime.Now, the local clock, when there are no messages, as
        /// OldestMessageTime also does.
        /// </summary>
        public DateTime MostRecentMessageTime
        {
            get { return (MostRecentMessage != null) ? MostRecentMessage.CreatedDate : DateTime.Now; }
        }
        public DateTime OldestMessageTime
        {
            get { return (OldestMessage != null) ? OldestMessage.CreatedDate : DateTime.Now; }
        }

        /// <summary>
        /// Returns null when the list is empty. DownloadMessages uses this message's ID as the
        /// AfterId cursor.
        /// </summary>
        public MessageDto MostRecentMessage
        {
            get
            {
                MessageDto message = null;
                if (_messages.NullSafeCount() > 0)
                {
                    message = _messages[_messages.Count-1];
                }
                return message;
            }
        }

        public MessageDto OldestMessage
        {
            get
            {
                MessageDto message = null;
                if (_messages.NullSafeCount() > 0)
                {
                    message = _messages[0];
                }
                return message;
            }
        }

        /// <summary>
        /// Static, so it can send a message without a cached conversation. It passes both
        /// response.Error and response.Data to onComplete, and the instance overload uses that data
        /// to add the sent message locally.
        /// </summary>
        public static void SendMessage(string gameId, int recipientPlayerId, string content, Action<Error, MessageDto> onComplete = null)
        {
            var request = new TorneVik.Dice.Common.MessageCreateRequest
            {
                GameId = gameId,
                SenderPlayerId = UserService.Instance.User.Id,
                RecipientPlayerId = recipientPlayerId,
                Message = content
            };

            NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().SendMessage(gameId, request,
                (response) =>
                {
                    if (response.Error != null)
                    {
                        Debug.LogWarning("Could not send message: " + response.Error);
                    }

                    if (onComplete != null)
                        onComplete(response.Error, response.Data);
                }
            ));
        }
    }
}
