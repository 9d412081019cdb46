/*
 * Client contracts for audio, incentivized ad limits, property change notices and push prompt
 * limits, plus enums for ad contexts, push message kinds, prompt triggers and screen sizes.
 */
namespace Dice.Client {
	using System;

	public interface IAudioPlayer {
		void PlayFile(String soundName);
	}
}
namespace Dice.Client {
	using System;

	/// <summary>
	/// Each Num...Used counter sits beside a Max...Use limit for the same context; the interface
	/// only exposes the numbers, so any comparison is left to the caller.
	/// </summary>
	public interface IIncentivizedAdsConfigurator {
		Int32 NumBonusRollVideosUsed {
			get;
		}
		Int32 NumDmsResurrectionVideosUsed {
			get;
		}
		Int32 NumTournamentEntryVideosUsed {
			get;
		}
		Boolean UseWbIncentivizedControls {
			get;
		}
		Int32 MaxBonusRollVideosUse {
			get;
		}
		Int32 MaxTournamentEntryVideosUse {
			get;
		}
		Int32 MaxDmsResurrectionVideosUse {
			get;
		}
		Int32 MinDaysShowIncentivizedAds {
			get;
		}
	}
}
namespace Dice.Client {
	using System;

	/// <summary>
	/// This is a local interface, not the System.ComponentModel one, and its event is an
	/// Action&lt;String&gt; carrying only the property name.
	/// </summary>
	public interface INotifyPropertyChanged {
		event Action<String> OnPropertyChanged;
	}
}
namespace Dice.Client {
	using System;

	public interface IPropertyNotifier : INotifyPropertyChanged {
		void RaisePropertyChanged(String propertyName);
	}
}
namespace Dice.Client {
	using System;

	public interface IPushApprovalConfigurator {
		Int32 MaxPushPromptsBeforeCooldown {
			get;
		}
		Int32 PushPromptsCooldownInterval {
			get;
		}
		Int32 MaxPushPromptsForFirstTurn {
			get;
		}
		Int32 MaxPushPromptsForFirstGameCompleted {
			get;
		}
		Int32 MaxPushPromptsForPurchase {
			get;
		}
		Boolean HasSettings {
			get;
		}
	}
}
namespace Dice.Client {
	using System;
	using ProtoBuf;

	public enum IncentivizedVideoContext {
		BonusRoll,
		TournamentEntry,
		DmsResurrection,
		Scratcher,
	}
}
namespace Dice.Client {
	using System;
	using ProtoBuf;

	public enum InterstitialAdContext {
		Pvp,
		Tournament,
		FastPlay,
		Dms,
		RankedPlay,
	}
}
namespace Dice.Client {
	using System;
	using ProtoBuf;

	/// <summary>
	/// Values are explicit and grouped by hundreds, so code 101 means Invite whatever the member
	/// order is. An unlisted code cast to this type stays a bare number with no name.
	/// </summary>
	public enum PushMessageType {
		Unknown = 0,
		Turn = 100,
		Invite = 101,
		Forfeit = 102,
		Nudge = 103,
		Expiring = 104,
		GiftGameChallengeForRecipient = 105,
		MessageNew = 200,
		SocialPush = 300,
		TournamentInvite = 501,
		PremiumTournamentInvite = 502,
		SitAndGoResults = 600,
		AdminBroadcast = 1000,
		AdminTest = 1001,
		AdminMaintenance = 1002,
	}
}
namespace Dice.Client {
	using System;
	using ProtoBuf;

	/// <summary>
	/// Protobuf writes these members by their numbers 0, 1 and 2, so the values must stay fixed for
	/// earlier written data to read back the same.
	/// </summary>
	[ProtoContract]
	public enum PushPromptTrigger {
		[ProtoEnum] FirstTurnPlayed = 0,
		[ProtoEnum] FirstGameCompleted = 1,
		[ProtoEnum] AfterPurchase = 2,
	}
}
namespace Dice.Client {
	using System;
	using ProtoBuf;

	public enum SceneScreenSize {
		Any = 0,
		LargeScreensOnly = 1,
		SmallScreensOnly = 2,
	}
}
