/*
 * The player's whole saved state. The modules of SharedLogicCore read and change it in place, and
 * the core serializes it whole. Lists are created empty here, so a new or loaded state never holds
 * a null list.
 */
using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogic.States
{
	/// <summary>
	/// Program.cs reads this from the state file with Newtonsoft when one is given, so its field
	/// names are the JSON keys. A key missing from the file keeps the value set by the initializer
	/// here.
	/// </summary>
	[Serializable]
	public class SportsmanState
	{
		public int UserId;
		public int Version;
		public int CommandSerialNumber;
		public int RandomSeed;

		/// <summary>
		/// Name and LastVisitedTournamentId start as empty strings; every other string field starts
		/// as null.
		/// </summary>
		public string Name = "";
		public PlayerChar Character;
		public string Country;
		public string HomeCountry;
		public string Banner;
		public string FacebookId;
		public string PlayGamesId;
		public string GameCenterId;
		public string FacebookOpponentId;
		public long RegistrationDate;

		/// <summary>
		/// MoneyModule never lets RealInapp stay above Real after a Real spend. For example, with
		/// Real 100 and RealInapp 40, spending 70 leaves Real at 30 and lowers RealInapp to 30. A
		/// spend larger than the balance throws before anything changes.
		/// </summary>
		public int Ingame;
		public int Real;
		public int RealInapp;
		public int TowerMoney;
		public int Experience;
		public int AchievementPoints;

		public int TutorialSteps;
		public int LearnedActions;
		public float DifficultySkillPoints;
		public float PvpSkillPoints;
		public int PlayerTotalFight;
		public bool NewLevelUnlocked;
		public bool IsUnlockTierSequenceActive;

		public string EquippedWeapon;
		public string CurrentActionsSetId;

		public string CurrentTournamentId;
		public long CurrentTournamentBeginTimestamp;
		public int CurrentTournamentPRating;
		public int ReachedTournamentStep;
		public string LastVisitedTournamentId = "";

		public int DailyRewardIdx;
		public long DailyRewardTimestamp;

		/// <summary>
		/// The energy pools and the nested objects down to TierFightStatistics have no initializer,
		/// so a state made with new holds null in each of them until something assigns it.
		/// </summary>
		public EnergyState Energy;
		public EnergyState PVPEnergy;
		public EnergyState MkEnergy;
		public EnergyState AdvertisementEnergy;

		public PvpTournamentData TournamentData;
		public EloPlayer TournamentRating;
		public PvpState PvpState;
		public QuestLogicData QuestLogicData;
		public MkTowerState MkTowerState;
		public WinStatistics WinStatistics;
		public PlayerStatistics PlayerStatistics;
		public OnTierFightStatistics TierFightStatistics;

		public List<BattleActionState> OpenedActions = new List<BattleActionState>();
		public List<CampaignLevelState> Levels = new List<CampaignLevelState>();
		public List<CampaignEventWeight> CampaignEventWeights = new List<CampaignEventWeight>();
		public List<CampaignEventType> EventTypes = new List<CampaignEventType>();
		public List<QuestState> QuestState = new List<QuestState>();
		public List<ClubMissionState> ClubMissionStates = new List<ClubMissionState>();
		public List<string> ClubCompletedMisttions = new List<string>();
		public List<CustomizationPartState> Customization = new List<CustomizationPartState>();
		public List<int> UsedCustomizationGroup = new List<int>();
		public List<StyleGroupState> StyleGroupState = new List<StyleGroupState>();
		/// <summary>
		/// PropertyModule adds an id here at most once. A null or empty id counts as owned, so it
		/// is never added.
		/// </summary>
		public List<string> OwnedProperty = new List<string>();
		public List<string> UnlockedLockers = new List<string>();
		public List<string> SpottedItems = new List<string>();
		public List<string> VisitedMenus = new List<string>();
		public List<string> ReceivedMessageEvents = new List<string>();
		public List<int> StatisticFlags = new List<int>();
		public List<NotificationContainer> ActiveNotifications = new List<NotificationContainer>();
	}
}
