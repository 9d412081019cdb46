/*
 * Drives the chat screen for one Game's conversation. Start subscribes to domain events: received
 * chat messages trigger a full property refresh, and a new-message push for this game triggers a
 * download, in both cases only while the view is active and visible. Each transition in downloads
 * messages and refreshes on completion. The typed text lives in UserMessage, mirrored into the TMP
 * input field, and Send passes it to the conversation and then clears it.
 */
using Dice.Client.Modules.Localization;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using RentaFen;
using TorneVik.Client.Services;
using TMPro;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client;
using Dice.Client.Modules.Game;

public class ChatViewModel : ViewModel
{    
    private TMP_InputField _inputTextField;

    public ChatViewModel()
    {
    }

    /// <summary>
    /// Must be set before the view transitions in, since OnWillTransitionIn uses it without a
    /// check; the other members treat null as an empty chat.
    /// </summary>
    public Game Game 
    { 
        get; 
        set; 
    }

    protected override void Start()
    {
        base.Start();
        DomainEvents.RegisterDomainEventHandler<ChatMessagesReceivedEvent>((evt) =>
        {
            if (Game != null && this.isActiveAndEnabled && this.IsVisible)
            {
                RaisePropertyChanged(null, null);
            }
        });

        DomainEvents.RegisterDomainEventHandler<PushMessageReceivedEvent>((evt) =>
        {
            // The GameId check drops pushes for other games, so an open chat does not download
            // another conversation.
            if (evt.Message.Type == PushMessageType.MessageNew &&
                Game != null &&
                evt.Message.GameId == Game.GameId &&
                this.isActiveAndEnabled && this.IsVisible)
            {
                Game.Conversation.DownloadMessages(null, null);
            }
        });

        // Without an input field the view still works; UserMessage and Send just skip writing into
        // it.
        _inputTextField = GetComponentInChildren<TMP_InputField>();

        if (_inputTextField == null)
        {
            Debug.LogWarning("Chat View did not find an Input field", this);
        }
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();
        Game.Conversation.DownloadMessages(null, () => { RaisePropertyChanged(null, null); });
    }

    private void OnLoaded()
    {
        CommonServiceFactory.GetService<Views>().ChatView = this;
    }

    private string _message;
    public string UserMessage
    {
        get
        {
            return  _message;
        }

        set
        {
            var val = value;
            _message = val;
            
            if (_inputTextField != null)
            {
                _inputTextField.text = _message;
            }

            this.RaisePropertyChanged("UserMessage", UserMessage);
        }
    }

    private string GetChatRoomName()
    {
        string roomName = null;
        if (Game != null)
        {
            string opponentDisplayName = Game.OpponentPlayer.DisplayName;
            roomName = string.Format(LocalizationManager.GetString("ChatTitlev2", "Chat with {0}", "Shown in header of chat view"), opponentDisplayName);
        }
        
        return roomName;
    }

    public string Title
    {
        get
        {
            return Game != null ? GetChatRoomName() : null;
        }
    }

    public IEnumerable<MessageDto> Messages
    {
        get
        {
            if (Game != null)
            {
                foreach (var message in Game.Conversation.Messages)
                {
                    yield return message;
                }
            }
        }
    }

    public string Timestamp
    {
        get
        {
            // Formats the newest message time in the device's local zone as day, short month,
            // four-digit year and 12-hour clock with AM/PM; null when there is no game,
            // conversation or recent message.
            return Game != null && Game.Conversation != null && Game.Conversation.MostRecentMessage != null ?
                Game.Conversation.MostRecentMessageTime.ToLocalTime().ToString("dd MMM yyyy h:mm tt") :
                null;         
        }
    }

    public void BlockUser()
    {      
        if (Game != null && Game.OpponentPlayer != null)
        {
            // Block runs only when the dialog is confirmed; no cancel callback is passed, so
            // cancelling just closes it.
            BlockUserDialogViewModel.ShowDialog(Game.OpponentPlayer.DisplayName, this.Block, null);
        }            
    }

    public void Block()
    {
        if (Game != null && Game.OpponentPlayer != null)
        { 
            // Blocks by display name, the same kind of key the add-blocked-buddy screen passes.
            CommonServiceFactory.GetService<BlockedManager>().BlockBuddy(Game.OpponentPlayer.DisplayName);        
        }            
    }

    public void CloseChat()
    {
       CommonServiceFactory.GetService<RootViewStack>().Pop(null);
    }

    public void LoadEarlierMessages()
    {
        if (Game != null && Game.Conversation != null)
        {
            // Passes the oldest loaded message time, where the transition-in download passes null.
            Game.Conversation.DownloadMessages(Game.Conversation.OldestMessageTime, null);
        }
    }

    public void ClearMessages()
    {
        if (Game != null && Game.Conversation != null)
        {
            Game.Conversation.ClearMessages(null);
        }
    }

    public void Send()
    {
        // Whitespace-only text is rejected, so three spaces are not sent and stay in the field.
        if (Game != null && Game.Conversation != null && 
            !string.IsNullOrEmpty(UserMessage) && UserMessage.Trim().Length > 0)
        {
            Game.Conversation.SendMessage(UserMessage, null);

            if (_inputTextField != null)
            {
                _inputTextField.text = string.Empty;
            }
            // Setting UserMessage empties the input field again and raises its change.
            UserMessage = string.Empty;
            this.RaisePropertyChanged("Messages", Messages);
        }
    }
}
