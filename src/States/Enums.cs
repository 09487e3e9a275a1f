/*
 * Enums of the player state, the commands and the definitions. They travel as JSON numbers, so the
 * order of the members is fixed: add new members at the end.
 */
using System;

namespace DraviBex.SharedLogic.States
{
	public enum AbilityType
	{
	}

	public enum ArenaTrackId
	{
	}

	public enum BattleActionFamily
	{
	}

	public enum BattleActionSlot
	{
	}

	public enum BattleActionSubset
	{
	}

	public enum BattleActionType
	{
		Default = 0,
		Step,
		Sidle,
		Billet,
		Bezpr,
		CounterAttack,
		PickAttack
	}

	public enum CampaignCameraType
	{
	}

	public enum CampaignEventType
	{
		Regular,
		Reckoning,
		ReducedWeight,
		MultiStageRegular,
		Sabre,
		OneTouch,
		SabreOneTouch,
		InfiniteHits,
		OneWeapon,
		DamageCap,
		HitsSpeedScoreCap,
		ExtraLongSabreArm,
		ZeroTolerance,
		EPeeClock,
		SchneidersGame,
		SbireGame,
		ExtraLongTouch,
		MultiStageHardGoing,
		MultiStageAggresive,
		MultiStageDefensive,
		ChooseYourWeapon,
		DoubleStyle,
		SuddenDeath,
		Tutorial,
		ContestPractice,
		ContestPracticePlay,
		boss
	}

	public enum CampaignSection
	{
		Campaign,
		Bossfight,
		FinalDuel,
		Event,
		Quest,
		Pvp,
		Tournament,
		Tutorial,
		Arcade
	}

	/// <summary>
	/// The campaign tiers in play order: the campaign opens the tier after the one whose boss is won.
	/// </summary>
	public enum CampaignTier
	{
		Tutorial,
		CampaignIntro,
		Reutlingen,
		Chateaux,
		StrongholdsOfMg,
		MkT1,
		MkT2,
		MkT3
	}

	public enum CampaignUIType
	{
	}

	public enum CustomizationPart
	{
		Head,
		Body,
		Legs,
		HairStyle,
		Outfit,
		Weapon
	}

	public enum EloRatingGameResult
	{
		Win,
		Loss,
		Draw,
		MatchPlayed
	}

	/// <summary>
	/// Member names equal the EnergyTag of each pool's definition.
	/// </summary>
	public enum EnergyType
	{
		Stamina,
		PvpStamina,
		MkTower,
		Advertisement
	}

	public enum EventState
	{
		WaitForUnlock,
		CurrentActive,
		Passed
	}

	public enum MessageEventFormatVariableType
	{
	}

	public enum MessageEventSenderType
	{
	}

	public enum MessageEventTriggerType
	{
	}

	public enum MoneyType
	{
		Ingame,
		Real
	}

	/// <summary>
	/// None is the perk of a banner that grants none.
	/// </summary>
	public enum PerkType
	{
		None = 0,
		AddExpForReward,
		AdditionalLootTier1,
		AzzurraFight,
		ClubMissionDurationPerc,
		CoachCustomizationLock,
		EnergyMax,
		FlawlessVictory,
		IncPvpTournamentPointsOnquestRevenue,
		PVPRating,
		ReflectedHits
	}

	public enum PlayerChar
	{
		Man,
		Woman
	}

	public enum PointsDisplayType
	{
	}

	public enum QuestClass
	{
		Quest,
		Daily,
		Battle,
		Achievement,
		Common
	}

	public enum QuestType
	{
		Win,
		PlayWithFriend,
		WinWithFriend,
		NoDefActionUsed,
		NoDef,
		SuperFastAttackStart,
		NoHits,
		WinWithAction,
		WinNTimesInRow,
		TutorialWin,
		StyleWin,
		Survival,
		Arena,
		Elite,
		PvP,
		WinNoLessHp,
		UseAction,
		FirstUseAction,
		BlockActionCount,
		BlockActionCountInEliteLevel,
		WearEverythingPack,
		FullLolHeroesPack,
		StyleReachMaxLevel,
		DefeatOpponentWithFastAttacks,
		WinWithNewStyle,
		LearnAllActions,
		WinAllWeaponsInId,
		WinAllBannersInId,
		WinAllCustomizationsInId,
		WinClanCoop,
		CompleteTournaments,
		CompleteEvent,
		UnlockCity,
		QuestComplete,
		JoinClub,
		FriendJoinClub,
		CompleteFocusAttack,
		NonStopAttack,
		FIFFForceProgress,
		QuestEventAchievement
	}

	public enum StyleLockType
	{
	}

	/// <summary>
	/// The six learnable actions take the six low bits, which TutorialModule tests all together.
	/// </summary>
	[Flags]
	public enum TutorialActionFlags
	{
		Step = 1,
		Sidle = 2,
		Billet = 4,
		Bezpr = 8,
		CounterAttack = 16,
		PickAttack = 32
	}

	[Flags]
	public enum TutorialFlags
	{
		IntroPassed = 1,
		FBaasFake = 2
	}
}
