/*
 * Wraps one chat MessageDto for a message bubble and classifies it as system, from the signed-in
 * user, or from the opponent.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class ChatContentViewModel : ViewModel
{
   
    private MessageDto _message;
    public ChatContentViewModel()
    {
    }

    public override void SetData(object data)
    {
        _message = (MessageDto)data;
    }

    public string Message
    {
        get 
        {
            return _message != null ? _message.Text : null;
        }
    }

    /// <summary>
    /// Compares the sender with the UserService user's Id; a system message or a missing message
    /// gives false.
    /// </summary>
    public bool IsUser
    {
        get
        {
            bool isUser = false;
            if (!IsSystem)
            {
                isUser = _message != null && _message.FromPlayerId == CommonServiceFactory.GetService<UserService>().User.Id;
            }
            return isUser;
        }
    }

    /// <summary>
    /// True for any non-system message not sent by the user, and also when no message is set.
    /// </summary>
    public bool IsOpponent
    {
        get
        {
            bool isOpponent = false;
            if (!IsSystem)
            {
                isOpponent = !IsUser;
            }
            return isOpponent;
        }
    }

    public bool IsSystem
    {
        get
        {
            return _message != null ? _message.IsSystem : false;
        }
    }
}
