/*
 * Decides when to show the push-notification permission prompt. It counts attempts per trigger and
 * enforces a cooldown, and it saves the counts and cooldown end in a local file. Start sets the
 * static Configurator and waits in Run until the saved state is loaded and settings exist, then
 * registers domain event handlers. The handlers chain the triggers: the first-game-completed
 * prompt is considered only after the first-turn trigger has used all its allowed attempts, and
 * the after-purchase prompt only after first-game-completed has. PromptForPush checks tutorial
 * state, the cooldown and the per-trigger limit before it counts and shows a prompt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using Opencoding.CommandHandlerSystem;
using ProtoBuf;
using UnityEngine;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    [RegisteredSingleton]
    public class PushApprovalManager : MonoBehaviour
    {
        #region Members

        private string _pushToken;
        private bool _isRunning;
        private PushApprovalState _persistentState;
        /// <summary>
        /// Each trigger maps to a getter rather than a value, so its limit is read from the current
        /// Configurator at check time; looking up a trigger absent from this map throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<PushPromptTrigger, Func<int>> _maxAllowedGetters;

        #endregion

        #region Public Methods

        /// <summary>
        /// Default state makes every count read as zero and leaves no cooldown until the saved
        /// state loads.
        /// </summary>
        public PushApprovalManager()
        {
            _persistentState = new PushApprovalState();
            _maxAllowedGetters = new Dictionary<PushPromptTrigger, Func<int>>
            {
                {PushPromptTrigger.FirstTurnPlayed, () => Configurator.MaxPushPromptsForFirstTurn},
                {PushPromptTrigger.FirstGameCompleted, () => Configurator.MaxPushPromptsForFirstGameCompleted},
                {PushPromptTrigger.AfterPurchase, () => Configurator.MaxPushPromptsForPurchase},
            };
        }

        /// <summary>
        /// Static and shared by all instances; the limit getters read it lazily, so it must be
        /// assigned before any limit is checked.
        /// </summary>
        public static IPushApprovalConfigurator Configurator { get; set; }

        #endregion

        #region Private Methods

        private void Awake()
        {
            CommonServiceFactory.Register(this);
        }

        private System.Collections.IEnumerator Start()
        {
            Configurator = CommonServiceFactory.GetService<ConfigManager>();
            // Handlers are registered only after Run completes, so no prompt decision is made
            // before saved state and settings are available.
            yield return StartCoroutine(Run());

            DomainEvents.RegisterDomainEventHandler<PlayedTurnEvent>(evt =>
            {
                if (evt.Game != null && !evt.Game.IsLocalGame())
                {
                    PromptForPush(PushPromptTrigger.FirstTurnPlayed);
                }
            });

            DomainEvents.RegisterDomainEventHandler<GameOverEvent>(evt =>
            {
                // Skips local games; this trigger becomes eligible once the first-turn trigger has
                // reached its cap. Example: with a first-turn cap of 1, one first-turn attempt is
                // enough.
                if (!evt.Game.IsLocalGame() && GetNumPromptsAttempted(PushPromptTrigger.FirstTurnPlayed) >=
                    _maxAllowedGetters[PushPromptTrigger.FirstTurnPlayed]())
                {
                    PromptForPush(PushPromptTrigger.FirstGameCompleted);
                }
            });

            DomainEvents.RegisterDomainEventHandler<DMSGameOverEvent>(evt =>
            {
                // Same gate as the game-over handler, but without the local-game check.
                if (GetNumPromptsAttempted(PushPromptTrigger.FirstTurnPlayed) >= _maxAllowedGetters[PushPromptTrigger.FirstTurnPlayed]())
                {
                    PromptForPush(PushPromptTrigger.FirstGameCompleted);
                }
            });

            DomainEvents.RegisterDomainEventHandler<PurchaseThanksPromptDismissEvent>(evt =>
            {
                if (GetNumPromptsAttempted(PushPromptTrigger.FirstGameCompleted) >=
                     _maxAllowedGetters[PushPromptTrigger.FirstGameCompleted]())
                {
                    PromptForPush(PushPromptTrigger.AfterPurchase);
                }
            });
        }
        public System.Collections.IEnumerator Reset()
        {
            // Waits for a running Run to finish so its load callback has already fired and cannot
            // overwrite the fresh state. It then deletes the file and restarts Run without
            // waiting, so IsRunning stays false until that Run finishes.
            yield return new WaitWhile(() => !_isRunning);
            _isRunning = false;
            LocalStorage.DeleteObject(StateFilename);
            _persistentState = new PushApprovalState();
            StartCoroutine(Run());
        }

        public System.Collections.IEnumerator Run()
        {
            bool isLoaded = false;
            // A null result keeps the default state; the callback may arrive on a later frame, so
            // isLoaded signals its completion.
            LocalStorage.GetObjectAsync<PushApprovalState>(StateFilename, result =>
            {
                if (result != null)
                {
                    _persistentState = result;
                }

                isLoaded = true;
            });

            // Both the configurator's settings and the loaded state are needed before prompts may
            // be decided.
            yield return new WaitWhile(() => !Configurator.HasSettings || !isLoaded);
            _isRunning = true;
        }
       
        public static bool IsSilentPush
        {
            // Stored in PlayerPrefs as 1 or 0; an unset key reads as false.
            get { return PlayerPrefs.GetInt("SilentPush", 0) == 1; }
            set { PlayerPrefs.SetInt("SilentPush", value ? 1 : 0); }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        private void PromptForPush(PushPromptTrigger trigger)
        {
            // All three must hold: no tutorial, server time past the cooldown end
            // (DateTime.MinValue by default, so initially no cooldown), and fewer attempts for
            // this trigger than its limit. The count is raised before the prompt is shown.
            if (!NewUserExperienceManager.IsTutorial &&
                NetworkService.ApproximateServerTime > _persistentState.CooldownEndTime &&
                GetNumPromptsAttempted(trigger) < _maxAllowedGetters[trigger]())
            {
                IncrementPromptsAttempted(trigger);
                PromptApprovePush(trigger);
            }
        }

        /// <summary>
        /// Sums the per-trigger counts; unlike TotalNumPromptsAttempted, a cooldown does not reset
        /// this sum. Example: counts of 1 and 2 give 3.
        /// </summary>
        public int GetNumPromptsAttempted()
        {
            var numPrompts = 0;
            foreach (var entry in _persistentState.NumPromptsAttempted)
            {
                numPrompts += entry.Value;
            }

            return numPrompts;
        }

        public int GetNumPromptsAttempted(PushPromptTrigger trigger)
        {
            var value = 0;
            // TryGetValue leaves value at 0 for a trigger that was never attempted.
            _persistentState.NumPromptsAttempted.TryGetValue(trigger, out value);
            return value;
        }

        private void IncrementPromptsAttempted(PushPromptTrigger trigger)
        {
            var count = GetNumPromptsAttempted(trigger);
            // The pre-increment stores the new count; both this count and the cooldown counter
            // rise by one and are saved.
            _persistentState.NumPromptsAttempted[trigger] = ++count;
            _persistentState.TotalNumPromptsAttempted++;
            PersistState();

            // Reaching the configured maximum zeroes the counter and starts a cooldown. Example:
            // with a maximum of 2 and an interval of 86400, the second attempt sets the cooldown
            // end one day past current server time.
            if (_persistentState.TotalNumPromptsAttempted >= Configurator.MaxPushPromptsBeforeCooldown)
            {
                _persistentState.TotalNumPromptsAttempted = 0;
                _persistentState.CooldownEndTime =
                    NetworkService.ApproximateServerTime.AddSeconds(Configurator.PushPromptsCooldownInterval);
                PersistState();
            }
        }

        private int TotalNumPromptsAttempted
        {
            get { return _persistentState.TotalNumPromptsAttempted; }
        }

        private void PromptApprovePush(PushPromptTrigger trigger)
        {
            PushApprovalViewModel.ShowPushApproval(trigger);
        }

        private string StateFilename
        {
            get { return Path.Combine(IOUtility.PersistentDataPath, "PushManager-v2.dat"); }
        }

        private void PersistState()
        {
            LocalStorage.SaveObjectAsync(StateFilename, _persistentState, () => { });
        }
        #endregion

        #region Command Handler Methods

        [CommandHandler(Name = "removePushApprovalCooldown",
            Description = "Remove push approval prompt cooldown between prompts #2 and #3")]
        public void RemoveCooldown()
        {
            // The minimum date lets the next cooldown check pass; the change reaches the file only
            // when a later PersistState saves it.
            _persistentState.CooldownEndTime = DateTime.MinValue;
        }

        #endregion
    }

    /// <summary>
    /// Saved with protobuf-net; the member numbers identify fields in the stored file, so changing
    /// them would stop existing saves from reading back into the same properties.
    /// </summary>
    [ProtoContract()]
    public class PushApprovalState
    {
        public PushApprovalState()
        {
            CooldownEndTime = DateTime.MinValue;
            NumPromptsAttempted = new Dictionary<PushPromptTrigger, int>();
        }
        [ProtoMember(1)]
        public Dictionary<PushPromptTrigger, int> NumPromptsAttempted { get; set; }
        [ProtoMember(2)]
        public int TotalNumPromptsAttempted { get; set; }
        [ProtoMember(3)]
        public DateTime CooldownEndTime { get; set; }
        [ProtoMember(4)]
        public int NumPromptsSinceCooldown { get; set; }
    }
}
