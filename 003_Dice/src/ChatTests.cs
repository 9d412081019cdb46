/*
 * Logs in, creates a random game and exercises its conversation: download an empty history, send
 * one message, download again and find it. It then creates a rematch with the same opponent,
 * replacing _game, and expects the new conversation to hold that message already before clearing
 * and reloading it. Each step waits on a local isRequesting flag cleared by its callback;
 * CreateRandomGame and CreateRematch hand their result back only through _game.
 */
using System.Collections;
using UnityEngine;

using Dice.Client;
using Dice.Client.Modules.Game;
using TorneVik.Common;

public class ChatTests : MonoBehaviour
{
    /// <summary>
    /// Set by the creation callbacks when no error comes back; every later step reads the
    /// conversation of whichever game was created last.
    /// </summary>
    Game _game;

	IEnumerator Start()
	{
		//Need to wait a frame before getting authenticated
		yield return null;

        //Log in
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        //Create an opponent and start a game with them
        yield return StartCoroutine(CreateRandomGame());

        IntegrationTest.Assert(_game.Conversation != null, "New game should have a conversation attached");

        //Download history
        bool isRequesting = true;
        _game.Conversation.DownloadMessages(null, () => isRequesting = false);
        yield return new WaitWhile(() => isRequesting);

        IntegrationTest.Assert(_game.Conversation.Messages != null && _game.Conversation.Messages.Count == 0, "New game should not have any messages yet");

        //Send a message
        isRequesting = true;
        _game.Conversation.SendMessage("Hello, Robin.", err =>
        {
            isRequesting = false;
            IntegrationTest.Assert(err == null, "Received error while trying to send chat message: " + err);
        });
        yield return new WaitWhile(() => isRequesting);

        // Checked right after the send callback and before any new download, so the sent message
        // has to be in the local list already.
        IntegrationTest.Assert(_game.Conversation.Messages.Count == 1, "Should now have 1 message after sending");

        //Download history again
        isRequesting = true;
        _game.Conversation.DownloadMessages(null, () => isRequesting = false);
        yield return new WaitWhile(() => isRequesting);

        IntegrationTest.Assert(_game.Conversation.Messages.Count == 1, "Should now have 1 message");
        IntegrationTest.Assert(_game.Conversation.Messages[0].Text == "Hello, Robin.", "Single message should be our own, but was \"" + _game.Conversation.Messages[0].Text + "\"");

        //Create a rematch with our same opponent to get a brand new Game with a new conversation
        yield return StartCoroutine(CreateRematch(_game.OpponentPlayer.UserId, _game.OpponentPlayer.DisplayName));

        // With no completion callback given, the wait below ends as soon as the list gains a
        // message, not when the download finishes.
        _game.Conversation.DownloadMessages(null);   //Start the download, but don't wait for it this time.  We want to see it come in and populate the UI
        yield return new WaitWhile(() => _game.Conversation.Messages.Count == 0);

        IntegrationTest.Assert(_game.Conversation.Messages.Count == 1, "Should have 1 message already after opening new game");
        IntegrationTest.Assert(_game.Conversation.Messages[0].Text == "Hello, Robin.", "Single message on new game should be our own, but was \"" + _game.Conversation.Messages[0].Text + "\"");

        //Clear the messages
        isRequesting = true;
        // Nothing is asserted after the clear and the reload; the test only waits for both
        // callbacks before passing.
        _game.Conversation.ClearMessages(() => isRequesting = false);
        yield return new WaitWhile(() => isRequesting);

        //Reload 'em
        isRequesting = true;
        _game.Conversation.DownloadMessages(null, () => isRequesting = false);
        yield return new WaitWhile(() => isRequesting);

        IntegrationTest.Pass();
	}
	
	IEnumerator CreateRandomGame()
	{
        bool isRequesting = true;
        // The flag is cleared on error and on success alike, so the wait ends either way; on error
        // Fail is called and _game keeps its earlier value.
        CommonServiceFactory.GetService<GamesManager>().CreateRandomGame(TorneVik.Common.StartContext.AutoReplay, true, false, (err, game) =>
        {
            if (err != null)
                IntegrationTest.Fail("Error creating game from API: " + err);
            else
                _game = game;

            isRequesting = false;
        });
        yield return new WaitWhile(( ) => isRequesting);
	}

    IEnumerator CreateRematch(int opponentId, string opponentName)
    {
        bool isRequesting = true;
        CommonServiceFactory.GetService<GamesManager>().CreateGame(opponentId, TorneVik.Common.StartContext.Rematch, (err, game) =>
        {
            if (err != null)
                IntegrationTest.Fail("Error creating game from API: " + err);
            else
                _game = game;

            isRequesting = false;
        }, opponentName);

        yield return new WaitWhile(() => isRequesting);
    }
}
