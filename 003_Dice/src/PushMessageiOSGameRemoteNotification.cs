using System;
using System.Collections.Generic;
using Dice.Client;

/// <summary>
/// Push Message used by Apple devices with a payload that includes data needed to open a game.
/// </summary>
public class PushMessageiOSGameRemoteNotification : PushMessage
{
    /// <summary>
    /// Fixed positions in the iOS payload list. The sender id and name positions are only used to
    /// check the length.
    /// </summary>
    private const int MessageTypeIndex = 0;
    private const int TrackingGuidIndex = 1;
    private const int RecipientIdIndex = 2;
    private const int GameIdIndex = 3;
    private const int SenderUserIdIndex = 4;
    private const int SenderNameIndex = 5;

    public PushMessageiOSGameRemoteNotification(List<object> payload)
    {
        // Needs at least five entries. A shorter payload leaves every property at its default, so
        // Type stays at its default value and no game is opened.
        if (payload.Count > SenderUserIdIndex)
        {
            // The message type must arrive boxed as a long, the recipient id as a numeric string
            // and the game id as a string; any other type throws an InvalidCastException.
            Type = (PushMessageType)((long)payload[MessageTypeIndex]);
            Params = new Dictionary<string, object>();
            Params.Add("NotificationGuid", payload[TrackingGuidIndex]);
            RecipientId = Convert.ToInt32((string)payload[RecipientIdIndex]);
            GameId = (string)payload[GameIdIndex];
        }
    }
}
