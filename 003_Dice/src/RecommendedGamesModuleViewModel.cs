/*
 * Runs the swipeable stack of recommended opponents, filled with Bot-type users from
 * SuggestedUsersManager and with users the player deferred. The position in the suggested list is
 * kept in PlayerPrefs under "RecommendedGamesIndex" and deferred users are saved to a local file,
 * so both outlast a restart. A Play or Later click starts the current card's fade-out. The card's
 * completion event, or a direct PlayCurrent, DismissCurrent or DeferCurrent call, runs
 * PostFadeOutAnimationRoutine, which plays or queues the user, pops the stack, saves the index and
 * then refills or requests new users.
 */
using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Game;
using RentaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using System.IO;
using DomainEvents = TorneVik.Client.Services.DomainEvents;

public class RecommendedGamesModuleViewModel : ViewModel
{
	[SerializeField]
	private FadeStack _recommendedGamesStack;
	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private Transform _playButtonTransform;
	[SerializeField]
	private Transform _passButtonTransform;

	private SuggestedUsersManager _suggestedUsersManager;
	private TextureManager _textureManager;
	/// <summary>
	/// Cards left in the current set: set in OnRecommendedGamesReady and lowered by one per pop;
	/// zero makes SuggestedUsersNeedReload true.
	/// </summary>
	private int _recommendedGamesCount;
	private IEnumerable<SuggestedUser> _currentRecommendedGames;
	private bool _isCreatingGame;
	/// <summary>
	/// Deferred users, restored in Start from the cache file and shown once the suggested list is
	/// used up.
	/// </summary>
	private List<SuggestedUser> _queuedGames;
	/// <summary>
	/// True while the stack holds queued users, which changes the index saved after each pop.
	/// </summary>
	private bool _isShowingQueuedGames;

	public enum RecommendedGameAction
	{
		Play = 1,
		Dismiss = 2,
		Defer = 3
	}

	protected override void Start()
	{
		base.Start();

		CommonServiceFactory.Register(this);

		// A fade-out completion from any card starts the post-swipe routine here.
		DomainEvents.RegisterDomainEventHandler<RecommendedGamesCardViewModel.PassFadeOutAnimationCompleteEvent>((evt) =>
            {
                StartCoroutine(PostFadeOutAnimationRoutine(evt));
            });

        // A null cache result falls back to an empty queue.
        _queuedGames = CachedQueuedRecommendedGames ?? new List<SuggestedUser>();
		_suggestedUsersManager = CommonServiceFactory.GetService<SuggestedUsersManager>();
        _suggestedUsersManager.OnPropertyChanged += (propName) =>
        {
            if (propName == "SuggestedUsers" || propName == "NextTimeUsersAvailable")
            {
                OnRecommendedGamesReady();
            }
            // A fresh list restarts from its first user, so the index is cleared before the stack
            // is rebuilt.
            if (propName == "SuggestedUsersUpdated"){
				ResetRecommendedGamesCardIndex();
				OnRecommendedGamesReady();
			}
        };

		if (_suggestedUsersManager.AreSuggestedUsersAvailable)
		{
			OnRecommendedGamesReady();
		}
		else
		{
			RaiseAllPropertiesChanged();
		}
	}

	/// <summary>
	/// Chooses the stack contents from the saved index. Example: 5 applicable users with index 2
	/// shows users 3 to 5; index 5 with 2 queued shows the queued pair and empties the queue; index
	/// 5 with an empty queue requests new users instead.
	/// </summary>
	private void OnRecommendedGamesReady()
	{
		if (!_recommendedGamesStack.enabled)
		{
			_recommendedGamesStack.enabled = true;
		}
		if(RecommendedGamesCardIndex >= ApplicableSuggestedUsers.Count)
		{
			if (_queuedGames.Count > 0)
			{
				// GetRange copies the queue before Clear, so the shown set survives the clear.
				_currentRecommendedGames = _queuedGames.GetRange(0, _queuedGames.Count);
				_queuedGames.Clear();
				_isShowingQueuedGames = true;
			}
			else
			{
				// Returns without raising changes; the handler in Start rebuilds when the manager
				// reports new users.
				_suggestedUsersManager.UpdateSuggestedUsers(true);
				ResetRecommendedGamesCardIndex();
				return;
			}
		}
		else if(RecommendedGamesCardIndex >= 0)
			{
				// Example: 5 users with index 2 gives len 3, the users not yet shown.
				var len = ApplicableSuggestedUsers.Count - RecommendedGamesCardIndex;
				_currentRecommendedGames = ApplicableSuggestedUsers.GetRange(RecommendedGamesCardIndex, len);
				_isShowingQueuedGames = false;
			}
		else 
		{
			_currentRecommendedGames = Enumerable.Empty<SuggestedUser>();
			_isShowingQueuedGames = false;
		}

        RaisePropertyChanged("RecommendedGames", RecommendedGames);
        RaisePropertyChanged("SuggestedUsersAvailable", SuggestedUsersAvailable);

        // The count is taken after the set is chosen and drives the index saved after each pop.
        _recommendedGamesCount = _currentRecommendedGames == null ? 0 : _currentRecommendedGames.Count();

        RaiseAllPropertiesChanged();
	}

    private IEnumerator PostFadeOutAnimationRoutine(RecommendedGamesCardViewModel.PassFadeOutAnimationCompleteEvent evt)
	{
		// Waits one frame before reading the stack's current card.
		yield return null;

		RecommendedGamesCardViewModel current = _recommendedGamesStack.Current as RecommendedGamesCardViewModel;

		if (evt.Action == RecommendedGameAction.Play)
		{
			PostPlayUpdate(current);
		}
		// Defer needs a current card; Dismiss neither plays nor queues and only pops.
		if (evt.Action == RecommendedGameAction.Defer && current != null)
		{
			_queuedGames.Add(current.SuggestedUser);
			// A copy of the queue is saved, so later Add or Clear calls do not change the list
			// handed to the save.
			LocalStorage.SaveObjectAsync(CachedQueuedRecommendedGamesFilename, new List<SuggestedUser>(_queuedGames), null);
		}

		// Pop the old invisible data off.  (Actual card presented has changed
		// already to the next card by this point, we're just popping the old
		// data under the cards off so that we can "refresh" that element with
		// new data.
		_recommendedGamesStack.AllowLayout(true);
		_recommendedGamesStack.Pop();
		_recommendedGamesCount--;
		// Index = users shown so far, for example 5 applicable with 3 left saves index 2. When the
		// stack was filled from the queue, the index stays at the end of the suggested list.
		if (_isShowingQueuedGames)
			SaveRecommendedGamesCardIndex(ApplicableSuggestedUsers.Count);
		else
			SaveRecommendedGamesCardIndex(ApplicableSuggestedUsers.Count-_recommendedGamesCount);

		PostPassPlayUpdate();
	}

	/// <summary>
	/// Deferred users live in this file under the persistent data path.
	/// </summary>
	private string CachedQueuedRecommendedGamesFilename
	{
		get
		{
			return Path.Combine(IOUtility.PersistentDataPath, "QueuedRecommendedGames-v1.dat");
		}
	}

	private  List<SuggestedUser> CachedQueuedRecommendedGames
	{
		get
		{
			return LocalStorage.GetObject<List<SuggestedUser>>(CachedQueuedRecommendedGamesFilename);
		}
	}

	/// <summary>
	/// Sets IsCreatingGame while GamesManager creates a player-invite game against the card's user;
	/// the flag clears when the callback runs, error or not, and on success the PVP board is shown
	/// with the new game. PhantomGames cards start no game.
	/// </summary>
	private void PlayUser(RecommendedGamesCardViewModel gameCardViewModel)
	{
		if (gameCardViewModel == null)
		{
			return;
		}

		if (gameCardViewModel.CardType == RecommendedGamesCardViewModel.RecommendedGamesCardType.PhantomGames)
		{
		}
		else
		{
			IsCreatingGame = true;

			CommonServiceFactory.GetService<GamesManager>().CreateGame(gameCardViewModel.SuggestedUser.Id, StartContext.PlayerInvite, (error, game) =>
			{
				IsCreatingGame = false;

				if (error == null && game != null)
				{
					var gameBoard = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
					gameBoard.Game = game;
					gameBoard.Show(false);
				}
			});
		}
	}

	private void PostPlayUpdate(RecommendedGamesCardViewModel gameCardViewModel)
	{
		PlayUser(gameCardViewModel);
	}

	/// <summary>
	/// Queued users are shown once the suggested list runs out. With nothing queued, an empty set
	/// or no available users triggers a refresh and an index reset.
	/// </summary>
	private void PostPassPlayUpdate()
	{
		if (!SuggestedUsersAvailable && _queuedGames.Count > 0)
		{
            OnRecommendedGamesReady();
		}
		else if (SuggestedUsersNeedReload || !SuggestedUsersAvailable)
		{
            if (_queuedGames.Count < 1)
            {
                _suggestedUsersManager.UpdateSuggestedUsers(true);
                ResetRecommendedGamesCardIndex();
            }
		}
	}

	/// <summary>
	/// These skip the animation and run the post-swipe step at once with a fixed action.
	/// </summary>
	public void PlayCurrent()
    {
        var evt = new RecommendedGamesCardViewModel.PassFadeOutAnimationCompleteEvent();
        evt.Action = RecommendedGameAction.Play;
        StartCoroutine(PostFadeOutAnimationRoutine(evt));
	}

	public void DismissCurrent()
    {
        var evt = new RecommendedGamesCardViewModel.PassFadeOutAnimationCompleteEvent();
        evt.Action = RecommendedGameAction.Dismiss;
        StartCoroutine(PostFadeOutAnimationRoutine(evt));
	}

    public void DeferCurrent()
	{
		var evt = new RecommendedGamesCardViewModel.PassFadeOutAnimationCompleteEvent();
		evt.Action = RecommendedGameAction.Defer;
		StartCoroutine(PostFadeOutAnimationRoutine(evt));
	}

	public void ReceivedClickDefer()
	{
		MoveCurrentWithFadeOutAnimation(RecommendedGameAction.Defer);
	}

	public void ReceivedClickPlay()
	{
		MoveCurrentWithFadeOutAnimation(RecommendedGameAction.Play);
	}

	/// <summary>
	/// Does nothing when the current stack element is not a card. Layout stays allowed for Play and
	/// Defer, and the card's animation later raises the event that finishes the move.
	/// </summary>
	private void MoveCurrentWithFadeOutAnimation(RecommendedGameAction action)
	{
		var oldCard = _recommendedGamesStack.Current as RecommendedGamesCardViewModel;
		
		if (oldCard != null)
		{
			_recommendedGamesStack.AllowLayout(action != RecommendedGameAction.Dismiss);
			
			oldCard.PlayFadeOutAnimation(action);
			
			_animator.SetTrigger("FadeStackSwap");
		}
	}

	/// <summary>
	/// Layout is allowed again each time the module is enabled.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		_recommendedGamesStack.AllowLayout(true);
	}

	/// <summary>
	/// True when the stack still has cards or has never received data, and at least one Bot user is
	/// available.
	/// </summary>
	public bool SuggestedUsersAvailable 
    {
        get 
        { 
            return (_recommendedGamesStack.HasValuesRemaining || !_recommendedGamesStack.HasReceivedData) && 
                ApplicableSuggestedUsers.Count > 0; 
        }
    }
	
	public IEnumerable<SuggestedUser> RecommendedGames
	{
		get
		{
            return _currentRecommendedGames;
		}
	}

    /// <summary>
    /// Only Bot users count. A new list is built on every read, and it is empty when the manager or
    /// its list is null.
    /// </summary>
    private List<SuggestedUser> ApplicableSuggestedUsers
    {
        get
        {
            if (_suggestedUsersManager != null && _suggestedUsersManager.SuggestedUsers != null)
            {
                var users = new List<SuggestedUser>();
                foreach (var user in _suggestedUsersManager.SuggestedUsers.NullSafeEnumerable())
                {
                    if (user.Type == SuggestedUserType.Bot)
                    {
                        users.Add(user);
                    }
                }
                if (users.Count > 0)
                    return users;
            }
            return new List<SuggestedUser>();
        }
    }

	public void OpenGame()
	{
	}

	/// <summary>
	/// The label shows only when there are no Bot users and no queued users.
	/// </summary>
	public bool NoMoreLabelActive
	{
		get 
		{
            return ApplicableSuggestedUsers != null && ApplicableSuggestedUsers.Count < 1 &&
			    _queuedGames != null && _queuedGames.Count < 1;
		}
	}
	
	public bool IsCreatingGame
	{
		get 
        { 
            return _isCreatingGame; 
        }
		set 
		{
			_isCreatingGame = value;
			RaisePropertyChanged("IsCreatingGame", _isCreatingGame);
		}
	}

	public bool SuggestedUsersNeedReload
	{
		get
		{
            return _recommendedGamesCount == 0;
		}
	}
	
	/// <summary>
	/// Maps the horizontal drag to a push amount from 0 to 1: 50 units gives 0.5, and 250 clamps to
	/// 1.
	/// </summary>
	public void OnRecommendedDrag(Vector2 offset)
	{
		_recommendedGamesStack.PushElementAmount = Mathf.Clamp(Mathf.Abs(offset.x) / 100, 0, 1);
	}
	
	public void Reset()
	{
		StartCoroutine(ResetDeferred());
	}
	
	/// <summary>
	/// Waits one frame before moving the stack's frame back to the front.
	/// </summary>
	private IEnumerator ResetDeferred()
	{
		yield return null;

        _recommendedGamesStack.FloatFrameBackToFront();
	}

	/// <summary>
	/// The index counts suggested users already shown and is kept in PlayerPrefs between sessions.
	/// </summary>
	private void SaveRecommendedGamesCardIndex(int index)
	{
		PlayerPrefs.SetInt("RecommendedGamesIndex", index);
	}

	private void ResetRecommendedGamesCardIndex()
	{
		PlayerPrefs.SetInt("RecommendedGamesIndex", 0);
	}

	/// <summary>
	/// PlayerPrefs returns 0 for a missing key, so a first run starts at the first user.
	/// </summary>
	private int RecommendedGamesCardIndex
	{
		get
		{
			return PlayerPrefs.GetInt("RecommendedGamesIndex");
		}
	}
	
	public Transform PassButtonTransform
	{
		get
		{
			return _passButtonTransform;
		}
	}
	
	public Transform PlayButtonTransform
	{
		get
		{
			return _playButtonTransform;
		}
	}
}
