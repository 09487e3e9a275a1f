/*
 * A Command is one step the player took: its serial number, its time in ticks and exactly one
 * sub-command, the others left null. SharedLogicCore applies the sub-command that is set.
 */
using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogic.States
{
	/// <summary>
	/// Program.cs reads a JSON array of these with Newtonsoft and passes each one to
	/// SharedLogicCore.ApplyCommands in a one-element list. Each field name here is therefore a
	/// JSON key, and renaming a field stops command files already written from reading into it. A
	/// key left out of the JSON leaves its field null, which is how the unused sub-commands stay
	/// null.
	/// </summary>
	[Serializable]
	public class Command
	{
		/// <summary>
		/// Program.cs prints this number in its "# after command" line, which ties each printed
		/// state to the command that produced it.
		/// </summary>
		public int SerialNumber;
		public long Timestamp;
		/// <summary>
		/// The energy pool is given as the enum's number: Stamina 0, PvpStamina 1, MkTower 2,
		/// Advertisement 3.
		/// </summary>
		public CommandEnergyBuyFull CommandEnergyBuyFull;
		public CommandEnergySpend CommandEnergySpend;
		public CommandTournamentTryUpdate CommandTournamentTryUpdate;
		public CommandTournamentProcessResults CommandTournamentProcessResults;
		public CommandPvpProcessResults CommandPvpProcessResults;
		public CommandReplacePveEvent CommandReplacePveEvent;
		public CommandResetCampaignStep CommandResetCampaignStep;
		public CommandSetActionActive CommandSetActionActive;
		public CommandSetGender CommandSetGender;
		public CommandChangeCustomization CommandChangeCustomization;
		public CommandBuyProperty CommandBuyProperty;
		public CommandChangeWeapon CommandChangeWeapon;
		/// <summary>
		/// The JSON key is CommandAddNewNotification, but the value is a NotificationContainer, so
		/// the message box fields sit one level deeper, under its CommandMessgeBoxNotification.
		/// </summary>
		public NotificationContainer CommandAddNewNotification;
		public CommandUnlockAll CommandUnlockAll;
		public CommandRerollQuests CommandRerollQuests;
		public CommandRegistration CommandRegistration;
		public CommandSetBanner CommandSetBanner;
		public CommandDeleteQuest CommandDeleteQuest;
		public CommandCompleteQuest CommandCompleteQuest;
		public CommandIncreaseQuestCompletedNumber CommandIncreaseQuestCompletedNumber;
		public CommandQuestRegisterBattleAction CommandQuestRegisterBattleAction;
		public CommandRegisterBlock CommandRegisterBlock;
		public CommandClearOldLevelId CommandClearOldLevelId;
		public CommandSetPvpState CommandSetPvpState;
		public CommandSetFacebookOpponentId CommandSetFacebookOpponentId;
		public CommandSetStyle CommandSetStyle;
		/// <summary>
		/// See CommandBuyMoney for how the packet id is used.
		/// </summary>
		public CommandBuyMoney CommandBuyMoney;
		public CommandTutorInfoPassed CommandTutorInfoPassed;
		public CommandMessageEventReceived CommandMessageEventReceived;
		public CommandActionLearned CommandActionLearned;
		/// <summary>
		/// The JSON key is this field's name, CommanPvpUpdateTournament, not the type name
		/// CommandPvpUpdateTournament.
		/// </summary>
		public CommandPvpUpdateTournament CommanPvpUpdateTournament;
		public CommandClubStartMission CommandClubStartMission;
		public CommandClubGiveRevenue CommandClubGiveRevenue;
		public CommandClubCompleteMission CommandClubCompleteMission;
		public CommandClubUpdateAvailableMissions CommandClubUpdateAvailableMissions;
		public CommandFacebookLogin CommandFacebookLogin;
		public CommandPlayGamesLogin CommandPlayGamesLogin;
		public CommandGameCenterLogin CommandGameCenterLogin;
		public CommandClubRemoveMissionsWithFriends CommandClubRemoveMissionsWithFriends;
		public CommandSetEventTypePlayed CommandSetEventTypePlayed;
		public CommandSetMenuVisited CommandSetMenuVisited;
		public CommandSetItemSpotted CommandSetItemSpotted;
		public CommandSetTierUnlockSequence CommandSetTierUnlockSequence;
		public CommandGetQuestRevenue CommandGetQuestRevenue;
		public CommandRefreshCampaignEvents CommandRefreshCampaignEvents;
		public CommandRegisterSuperFastAttack CommandRegisterSuperFastAttack;
		public CommandClaimDailyReward CommandClaimDailyReward;
		public CommandSetLastVisitedTournamentId CommandSetLastVisitedTournamentId;
		public CommandDebugDailyReward CommandDebugDailyReward;
		public CommandSetStatisticFlag CommandSetStatisticFlag;
		public CommandInviteFriendToClub CommandInviteFriendToClub;
		public CommandCheckClubFriendsCount CommandCheckClubFriendsCount;
		public CommandCompleteQuestUseFocus CommandCompleteQuestUseFocus;
		public CommandRegisterQuestNonStopAttack CommandRegisterQuestNonStopAttack;
		public CommandSetColor CommandSetColor;
		public CommandProcessStateVersion CommandProcessStateVersion;
		public CommandResetEnergySpentTimestamp CommandResetEnergySpentTimestamp;
		public CommandOverrideUserId CommandOverrideUserId;
		public CommandResetShowed CommandResetShowed;
		public CommandMkTowerStarted CommandMkTowerStarted;
		public CommandGetEnergy CommandGetEnergy;
		public CommandMkBattleStarted CommandMkBattleStarted;
		public CommandEnteredLeaderboardScreen CommandEnteredLeaderboardScreen;
		public CommandAdvertisementForMkEnergy CommandAdvertisementForMkEnergy;
		public CommandRemoveNotificationToIndex CommandRemoveNotificationToIndex;
		public CommandPlayerRegistrationDate CommandPlayerRegistrationDate;
		public CommandCleanPlayerFightStaticTier CommandCleanPlayerFightStaticTier;
		public CommandNewLevelAnimationPassed CommandNewLevelAnimationPassed;
	}

	[Serializable]
	public class CommandEnergyBuyFull
	{
		public EnergyType EnergyType;
	}

	[Serializable]
	public class CommandEnergySpend
	{
		public EnergyType EnergyType;
		public int Amount;
	}

	/// <summary>
	/// This class has no fields, so `{}` under its key is enough to select it. Its whole meaning
	/// comes from the field being non-null, and the same holds for every other empty command class
	/// below.
	/// </summary>
	[Serializable]
	public class CommandTournamentTryUpdate
	{
	}

	[Serializable]
	public class CommandTournamentProcessResults
	{
		/// <summary>
		/// OpponentUid is an int, the same type as PvpPlayerData.UserId and the entries of
		/// PvpTournamentData.Opponents.
		/// </summary>
		public int OpponentUid;
		/// <summary>
		/// The numbers are Win 0, Loss 1, Draw 2 and MatchPlayed 3.
		/// EloRatingCalculator.ProcessGameResult scores Win as 1, Draw as 0.5 and Loss as 0, and it
		/// throws ArgumentException for MatchPlayed.
		/// </summary>
		public EloRatingGameResult Result;
	}

	[Serializable]
	public class CommandPvpProcessResults
	{
		public string CurrentLevel;
		public EloRatingGameResult Result;
		public int PlayerHits;
		public int PlayerPoints;
		public int OpponentHits;
		public int OpponentPoints;
		public int Blocks;
		public bool DefendActionUsed;
	}

	[Serializable]
	public class CommandReplacePveEvent
	{
		public string CurrentLevel;
	}

	[Serializable]
	public class CommandResetCampaignStep
	{
		/// <summary>
		/// Tiers go by number from Tutorial 0 through CampaignIntro 1, Reutlingen 2, Chateaux 3,
		/// StrongholdsOfMg 4 and MkT1 5 to MkT3 7.
		/// </summary>
		public CampaignTier Tier;
		public int Step;
	}

	[Serializable]
	public class CommandSetActionActive
	{
		/// <summary>
		/// The action numbers run Default 0, Step 1, Sidle 2, Billet 3, Bezpr 4, CounterAttack 5,
		/// PickAttack 6. BattleActionState.Type uses the same enum.
		/// </summary>
		public BattleActionType ActionType;
	}

	[Serializable]
	public class CommandSetGender
	{
		/// <summary>
		/// Man is 0 and Woman is 1, the same enum as SportsmanState.Character.
		/// </summary>
		public PlayerChar Gender;
	}

	/// <summary>
	/// These are the same three fields that CustomizationPartState stores. Part runs from Head 0
	/// through Body 1, Legs 2, HairStyle 3 and Outfit 4 to Weapon 5.
	/// </summary>
	[Serializable]
	public class CommandChangeCustomization
	{
		public CustomizationPart Part;
		public string Id;
		public string Color;
	}

	/// <summary>
	/// PropertyModule.BuyProperty takes a property id and throws in three cases: the id is not in
	/// Defs.PropertyDefs, it is already owned, or any of its Ingame, Real or tower prices is more
	/// than the balance. All of these checks run before any money is spent, so a failed purchase
	/// changes nothing. OnBuyProperty's second argument is true only when PriceReal is above 0.
	/// </summary>
	[Serializable]
	public class CommandBuyProperty
	{
		public string PropertyId;
	}

	[Serializable]
	public class CommandChangeWeapon
	{
		public string WeaponId;
	}

	/// <summary>
	/// This class bundles a flag, two money amounts and a whole CommandPvpProcessResults. Its
	/// lowercase field names are written into JSON as they stand.
	/// </summary>
	[Serializable]
	public class CommandUnlockAll
	{
		public bool unlockAll;
		public CommandPvpProcessResults CommandPvpProcessResults;
		public int ingameAmount;
		public int realAmount;
	}

	[Serializable]
	public class CommandRerollQuests
	{
	}

	[Serializable]
	public class CommandRegistration
	{
		public string Country;
		public bool SetHomeCountry;
		public string Name;
	}

	[Serializable]
	public class CommandSetBanner
	{
		public string BannerId;
	}

	[Serializable]
	public class CommandDeleteQuest
	{
		public string QuestId;
	}

	[Serializable]
	public class CommandCompleteQuest
	{
		public string QuestId;
	}

	[Serializable]
	public class CommandIncreaseQuestCompletedNumber
	{
		public string QuestId;
		public int Increment;
	}

	[Serializable]
	public class CommandQuestRegisterBattleAction
	{
		public string LevelId;
		public BattleActionType ActionType;
		public bool IsFirst;
	}

	[Serializable]
	public class CommandRegisterBlock
	{
		public string LevelId;
		public int CountOfBlocks;
	}

	[Serializable]
	public class CommandClearOldLevelId
	{
	}

	/// <summary>
	/// The PvpState carried here holds whole SportsmanState objects as opponents.
	/// </summary>
	[Serializable]
	public class CommandSetPvpState
	{
		public PvpState PvpState;
	}

	[Serializable]
	public class CommandSetFacebookOpponentId
	{
		public string FacebookId;
	}

	[Serializable]
	public class CommandSetStyle
	{
		public string StyleId;
	}

	/// <summary>
	/// MoneyModule.BuyMoneyPacket looks this id up in Defs.BankCards and throws if it is unknown. A
	/// Real packet adds its Amount to both Real and RealInapp, and an Ingame packet adds it to
	/// Ingame only.
	/// </summary>
	[Serializable]
	public class CommandBuyMoney
	{
		public string PacketId;
	}

	[Serializable]
	public class CommandTutorInfoPassed
	{
		/// <summary>
		/// TutorialFlags is a [Flags] enum, so one value can combine bits: IntroPassed 1, FBaasFake
		/// 2, or both as 3.
		/// </summary>
		public TutorialFlags Flag;
	}

	[Serializable]
	public class CommandMessageEventReceived
	{
		public string MessageEventId;
	}

	[Serializable]
	public class CommandActionLearned
	{
		/// <summary>
		/// The bits are Step 1, Sidle 2, Billet 4, Bezpr 8, CounterAttack 16 and PickAttack 32, so
		/// Step together with Bezpr is 9 and all six are 63.
		/// </summary>
		public TutorialActionFlags Flag;
	}

	[Serializable]
	public class CommandPvpUpdateTournament
	{
	}

	[Serializable]
	public class CommandClubStartMission
	{
		public string MissionId;
		/// <summary>
		/// Each friend arrives as a whole SportsmanState with all its lists, while
		/// ClubMissionState.Friends keeps only strings.
		/// </summary>
		public List<SportsmanState> Friends;
	}

	[Serializable]
	public class CommandClubGiveRevenue
	{
		public string MissionId;
	}

	[Serializable]
	public class CommandClubCompleteMission
	{
		public string MissionId;
	}

	[Serializable]
	public class CommandClubUpdateAvailableMissions
	{
	}

	[Serializable]
	public class CommandFacebookLogin
	{
		public string FacebookId;
	}

	[Serializable]
	public class CommandPlayGamesLogin
	{
		public string PlayGamesUserId;
	}

	[Serializable]
	public class CommandGameCenterLogin
	{
		public string GameCenterUserId;
	}

	[Serializable]
	public class CommandClubRemoveMissionsWithFriends
	{
	}

	[Serializable]
	public class CommandSetEventTypePlayed
	{
		public string CurrentLevel;
		public CampaignEventType EventType;
	}

	[Serializable]
	public class CommandSetMenuVisited
	{
		public string MenuId;
	}

	[Serializable]
	public class CommandSetItemSpotted
	{
		public string ItemId;
	}

	[Serializable]
	public class CommandSetTierUnlockSequence
	{
		public bool IsSequenceActive;
	}

	[Serializable]
	public class CommandGetQuestRevenue
	{
		public string QuestId;
	}

	[Serializable]
	public class CommandRefreshCampaignEvents
	{
	}

	[Serializable]
	public class CommandRegisterSuperFastAttack
	{
		public int Counter;
	}

	[Serializable]
	public class CommandClaimDailyReward
	{
	}

	[Serializable]
	public class CommandSetLastVisitedTournamentId
	{
		public string TournamentId;
	}

	[Serializable]
	public class CommandDebugDailyReward
	{
	}

	[Serializable]
	public class CommandSetStatisticFlag
	{
		/// <summary>
		/// Flag is a plain int, the same type as the entries of SportsmanState.StatisticFlags.
		/// </summary>
		public int Flag;
	}

	[Serializable]
	public class CommandInviteFriendToClub
	{
	}

	[Serializable]
	public class CommandCheckClubFriendsCount
	{
		public int FriendCount;
	}

	[Serializable]
	public class CommandCompleteQuestUseFocus
	{
		public int CounterOfUseFocus;
	}

	[Serializable]
	public class CommandRegisterQuestNonStopAttack
	{
	}

	[Serializable]
	public class CommandSetColor
	{
		public string ColorPropertyId;
	}

	[Serializable]
	public class CommandProcessStateVersion
	{
	}

	[Serializable]
	public class CommandResetEnergySpentTimestamp
	{
	}

	[Serializable]
	public class CommandOverrideUserId
	{
		/// <summary>
		/// NewId has the same int type as SportsmanState.UserId.
		/// </summary>
		public int NewId;
	}

	[Serializable]
	public class CommandResetShowed
	{
	}

	[Serializable]
	public class CommandMkTowerStarted
	{
	}

	[Serializable]
	public class CommandGetEnergy
	{
		/// <summary>
		/// This has the same shape as CommandEnergySpend: a pool number and an amount.
		/// </summary>
		public EnergyType EnergyType;
		public int Amount;
	}

	[Serializable]
	public class CommandMkBattleStarted
	{
	}

	[Serializable]
	public class CommandEnteredLeaderboardScreen
	{
	}

	[Serializable]
	public class CommandAdvertisementForMkEnergy
	{
	}

	[Serializable]
	public class CommandRemoveNotificationToIndex
	{
		/// <summary>
		/// The JSON key is the lowercase "index".
		/// </summary>
		public int index;
	}

	[Serializable]
	public class CommandPlayerRegistrationDate
	{
	}

	[Serializable]
	public class CommandCleanPlayerFightStaticTier
	{
	}

	[Serializable]
	public class CommandNewLevelAnimationPassed
	{
	}

	/// <summary>
	/// Command has no field of this type; it reaches commands and
	/// SportsmanState.ActiveNotifications only by way of NotificationContainer.
	/// </summary>
	[Serializable]
	public class CommandMessgeBoxNotification
	{
		public string Caption;
		public string Description;
		public string AAction;
	}
}
