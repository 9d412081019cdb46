using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using System.Linq;
using Dice.Client.Modules.UI;


namespace Dice.Client
{
	/// <summary>
	/// PVP 매치가 끝난 후 결과 페이지에 대한 뷰모델을 설정합니다.
	/// </summary>
	public class PVPGameConsequenceViewModel : PVPGameCompletedViewModel
	{
		[SerializeField] protected bool _isTutorialConsequence;

		// 챌린지 보상 완료 화면이 표시되었는지 여부
		private bool _rcGiftCompleteShowed;

		// 챌린지 보상 완료 화면이 표시중인지 여부
		private bool _rcGiftCompleteShowing;

		private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

		protected override void Start()
		{
			base.Start();

			// The gift-complete manager is only observed when the feature is on and the service is
			// registered; otherwise RcGiftCompleteShowed reports true and RcGiftCompleteShowing
			// stays false.
			var useRcManager = Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges") && CommonServiceFactory.ServiceExists<RecurringChallengeGiftCompleteManager>();
			if (useRcManager)
			{
				var rcGiftCompleteManager = CommonServiceFactory.GetService<RecurringChallengeGiftCompleteManager>();

				rcGiftCompleteManager.OnPropertyChanged += delegate (string propertyName)
				{
					if (propertyName == "RcGiftCompleteShowed")
					{
						RcGiftCompleteShowed = rcGiftCompleteManager.RcGiftCompleteShowed;
						RaisePropertyChanged("RcGiftCompleteShowed", RcGiftCompleteShowed);
					}
					if (propertyName == "RcGiftCompleteShowing" || propertyName == "MisteryDiceRevealAnimationShowing")
					{
						// Either the gift-complete screen or the mystery dice reveal counts as
						// showing, so a change to either re-reads both flags together.
						RcGiftCompleteShowing = rcGiftCompleteManager.RcGiftCompleteShowing || rcGiftCompleteManager.MisteryDiceRevealAnimationShowing;
						RaisePropertyChanged("RcGiftCompleteShowing", RcGiftCompleteShowing);
					}
					if (propertyName == "RcGiftCompleteRematch")
					{
						// A rematch started from the gift-complete screen closes this result
						// screen instead of leaving it under the new game.
						Close();
					}
				};
			}

			//register for game over event
			DomainEvents.RegisterDomainEventHandler<GameOverEvent>(evt =>
			{
				// 승급 매치가 아닐때
				if (evt.Game.PvPWageringTier == null)
				{
					//transition out the tutorial end card game over handles it via TutorialEnd
					if (_isTutorialConsequence)
					{
						// A tutorial result screen transitions here, before handling, because its
						// end card is shown and later closed through TutorialEnd.
						Transition(null, false);
					}

					// Stake matches are left to the wagering result screen, so this one only takes
					// games without a wagering tier.
					_game = evt.Game;
					HandlerGameOver();
				}
			});
			
			// 디바이스 사이의, 줌 혹은 축소 같은 기능을 감지합니다.
			_layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt =>
			{
				if(isActiveAndEnabled) { Dismiss(); }
			});

			// Android의 경우 뒤로가기 버튼을 눌렀을 때 결과창을 닫습니다.
			DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>(evt =>
			{
				if (isActiveAndEnabled) { Dismiss(); }
			});

            // 처음에는 오브젝트를 비활성화 합니다.
			gameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
		}


		/// <summary>
		/// PVP 대결이 끝난 경우 핸들링합니다.
		/// </summary>
		public override void HandlerGameOver()
		{
			// The tutorial result screen locks navigation and registers itself so TutorialEnd can
			// later be reached through Views.
			if (_isTutorialConsequence)
			{
				IsNavigationLocked = true;
        		CommonServiceFactory.GetService<Views>().TutorialEOGO = this;
			}

			// 튜토리얼이 아니라면 게임 오버시 결과 화면을 보여줍니다.
			// Display our game over if we've received a game over event and this is not a tutorial
			if (NewUserExperienceManager.IsTutorial && _isTutorialConsequence == false){ return; }

			// Go fetch scratchers rewards and update scratchers
			var scratchersManager = CommonServiceFactory.GetService<ScratchersManager>();
			// Scratchers are refreshed on every game over, including a repeat call while the
			// screen is already visible.
			scratchersManager.UpdateScratchers();

			// This is the first display of this consequence, so let's get some of our underlying data
			// Some of this work has already been done by the duel but we do it again to ensure it is correct
			if (!gameObject.activeSelf && !_game.IsRanked)
			{
				// Only the first display of an unranked game does this block, since the object is
				// inactive until Transition runs; a second call while visible skips rewards and
				// the stats fetch.
				SendMessageUpwards("OnConsequenceShown", null, SendMessageOptions.DontRequireReceiver);

				Transition(null, false);	// 결과창에 대한 뷰 활성화
				if (!_isTutorialConsequence)
				{
					ApplyRewards();

					// 두 플레이어의 PvP 전적을 가져옵니다.
					var getPvStatsRequest = new long[] { _game.DevicePlayer.UserId, _game.OpponentPlayer.UserId };
					var statsManager = CommonServiceFactory.GetService<StatsManager>();
					// The stats arrive asynchronously, so the champion properties are raised again
					// once the response sets _pvpStatsData.
					statsManager.FetchPvPStats(getPvStatsRequest, true, pvpStatsGetResponse =>
					{
						_pvpStatsData = pvpStatsGetResponse;

						RaisePropertyChanged("PlayerDefendingChamp", PlayerDefendingChamp);
						RaisePropertyChanged("OpponentDefendingChamp", OpponentDefendingChamp);
						RaisePropertyChanged("DefendingChampTexture", DefendingChampTexture);
						RaisePropertyChanged("PlayerDefendingChampStreak", PlayerDefendingChampStreak);
					});

					// 게임 종료를 확인했음을 게임 매니저에 알립니다.
					var gameManager = CommonServiceFactory.GetService<GamesManager>();
					gameManager.ViewedGameEnd(_game.GameId);
				}
			}
			// Raised with no name so every bound property re-reads after the game or rewards
			// change.
			RaisePropertyChanged();

			var useRcManager = Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges") && CommonServiceFactory.ServiceExists<RecurringChallengeGiftCompleteManager>();

			if (useRcManager)
			{
				var chalengeManager = CommonServiceFactory.GetService<RecurringChallengeGiftCompleteManager>();
				// The gift-complete manager gets _pvpStatsData as it is now, which may still be
				// the value from before the fetch above returns.
				chalengeManager.HandlerGameOver(_game, _pvpStatsData);
			}
		}


		/// <summary>
		/// 게임 오브젝트가 활성화 될 때
		/// </summary>
		protected override void OnEnable()
		{
            if (_isTutorialConsequence)
            {
                // A tutorial result cannot be dismissed until TutorialEnd allows it, and
                // base.OnEnable is skipped for it.
                CanDismiss = false;
                RaisePropertyChanged();
            }
            else
            {
                base.OnEnable();
            }
		}

	
        /// <summary>
        /// 튜토리얼 게임에 대한 결과창 처리를 합니다
        /// </summary>
        public void TutorialEnd()
        {
           // CanDismiss must be set before Dismiss, because OnEnable cleared it for the tutorial
           // screen.
           CanDismiss = true;
            Dismiss();
            
            // 튜토리얼 게임전까지 리스트 화면을 참조하도록 합니다.
            var viewStack = CommonServiceFactory.GetService<RootViewStack>();
            viewStack.Pop(null);

            if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn)
            {
                LoginViewModel.Show(this, null);
            }
        }


		private void Close()
		{
			// 결과창 종료
			TransitionOut(false);

			// MatchListViewRow에, 컨시큐언스가 종료될 이벤트 전달
			SendMessageUpwards("OnConsequenceClosed", null, SendMessageOptions.DontRequireReceiver);
		}


	    /// <summary>
	    /// 보상
	    /// </summary>
	    public bool ShowBonusDiamondsBanner
	    {
	        // Shown when the score reaches the threshold with a multiplier above 1, or when the
	        // device player won and a winning bonus exists; && binds tighter than ||, so these are
	        // the two cases.
	        get
	        {
	            if (_game != null && _game.EndGameReward != null && _game.DevicePlayer != null)
	            {
	                return _game.DevicePlayer.Score >= _game.EndGameReward.Threshold &&
	                    _game.EndGameReward.Multiplier > 1 ||
	                    _game.WinningPlayerId == _game.DevicePlayer.UserId && _game.EndGameReward.WinningBonus > 0;
	            }
	            return false;
	        }
	    }

	    public bool DevicePlayerWonDiamonds
	    {
	        get { return _game != null && _game.EndGameReward != null && _game.EndGameReward.EndGameReward > 0; }
	    }

	    public bool DevicePlayerWonScratchers
	    {
	        get { return ScratchersRewardAmount > 0; }
	    }

	    public bool DevicePlayerWonRewards
	    {
	        get { return DevicePlayerWonDiamonds || DevicePlayerWonScratchers; }
	    }

	    public int DevicePlayerRewardAmount
	    {
	        get
	        {
	            return _game == null || _game.EndGameReward == null ? 0 : _game.EndGameReward.EndGameReward;
	        }
	    }

	    public Sprite DevicePlayerBadge
	    {
	        get { return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(DevicePlayerLevelInt); }
	    }


	    public int DevicePlayerLevelInt
	    {
	        get
	        {
			    //Device user levels come from the respective service, not the game DTOs
	            return CommonServiceFactory.GetService<AwardsManager>().Level;
	        }
	    }

	    public string DevicePlayerLevel
	    {
	        get { return DevicePlayerLevelInt.ToString("n0"); }
	    }

	    public Color DevicePlayerBadgeColor
	    {
	        get { return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(DevicePlayerLevelInt); }
	    }

	    public int ScratchersRewardAmount
	    {
	        get
	        {
	            return _game != null ? _game.ComputeScratchersRewardAmount() : 0;
	        }
	    }

	    public Sprite OpponentPlayerBadge
	    {
	        get { return CommonServiceFactory.GetService<StaticImages>().LevelBadgeImageSprite(OpponentLevelInt); }
	    }

	    public int OpponentLevelInt
	    {
	        get
	        {
		   		//Opponents level come from the opponent dto
	            return _game != null && _game.OpponentPlayer != null ? _game.OpponentPlayer.Level : 0;
	        }
	    }

	    public string OpponentLevel
	    {
	        get { return OpponentLevelInt.ToString("n0"); }
	    }

	    public Color OpponentBadgeColor
	    {
	        get { return CommonServiceFactory.GetService<StaticImages>().GetBadgeTitleColorForLevel(OpponentLevelInt); }
	    }
	            
	    
	    public bool OpponentWonDiamonds
	    {
	        get
		    {
		        // Diamonds only count for the opponent when the reward commodity key is
		        // "DiamondDice" and the computed amount is positive.
		        return _game != null && _game.EndGameReward != null 
	                && _game.EndGameReward.CommodityKey == "DiamondDice"
	                && OpponentRewardAmount > 0;
		    }
	    }

	    public bool OpponentWonRewards
	    {
	        get { return OpponentWonDiamonds || OpponentWonScratchers; }
	    }
	    
	    public int OpponentRewardAmount
	    {
	        get { return _game != null && _game.OpponentPlayer != null ? _game.ComputeRewardAmount(_game.OpponentPlayer.UserId) : 0; }
	    }

		public bool OpponentWonScratchers
		{
			get { return !DevicePlayerWonGame && ScratchersRewardAmount > 0; }
		}

	    public bool RcGiftCompleteShowed
	    {
	        get
	        {
	            // Games that are not gifting games need no gift-complete screen, so the flag reads
	            // true and does not hold back the screen; with no game yet the stored flag is
	            // used.
	            var useRcManager = Singleton<FeatureService>.Instance.HasFeature("RecurringChallenges") && (_game == null || _game.IsGiftingGame);

	            if (useRcManager)
	            {
	                return _rcGiftCompleteShowed;
	            }
	            return true;
	        }
	        set { _rcGiftCompleteShowed = value; }
	    }


		public bool RcGiftCompleteShowing
		{
			get { return _rcGiftCompleteShowing; }
			set { _rcGiftCompleteShowing = value; }
		}
	}
}
