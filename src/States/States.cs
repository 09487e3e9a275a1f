/*
 * The parts of SportsmanState. Modules keep references to them and change them in place, so they
 * are classes.
 */
using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogic.States
{
	[Serializable]
	public class BattleActionState
	{
		public BattleActionType Type;
		public bool IsActivated;
	}

	[Serializable]
	public class CampaignEventWeight
	{
		public CampaignEventType EventType;
		public float Weight;
	}

	[Serializable]
	public class CampaignLevelState
	{
		public string Id;
		public EventState EventState;
		public int CurrenLevel;
		public int PassedCounter;
		public string OldId;
		public int OldPrizeExp;
	}

	[Serializable]
	public class ClubMissionState
	{
		public string Id;
		public bool Result;
		public long Timestamp;
		public bool WasStarted;
		public bool Completed;
		public List<string> Friends = new List<string>();
	}

	[Serializable]
	public class CustomizationPartState
	{
		public CustomizationPart Part;
		public string Id;
		public string Color;
	}

	/// <summary>
	/// EloRatingCalculator.ProcessGameResult changes two of these in place. It moves their Ratings
	/// by the same rounded amount in opposite directions and adds one to each PlayedGames. For
	/// example, 1200 against 1200 with a win gives an expected score of 0.5 and a change of
	/// round(32 × 0.5) = 16, ending at 1216 and 1184. For a rating of 1000, GetDivision gives (1000
	/// − 600) / 200 + 1 = 3, which is Platinum.
	/// </summary>
	[Serializable]
	public class EloPlayer
	{
		public int PlayedGames;
		public int Rating;
	}

	[Serializable]
	public class EnergyState
	{
		public int Amount;
		public long LastSpentTimestamp;
	}

	[Serializable]
	public class MkTowerState
	{
		public int TotalWins;
		public bool ChallengeStarted;
		public bool BattleStarted;
		public bool TowerCompleted;
		public long LeaderbardPoints;
		public int LastWinLeaderboardPointsBonus;
		public List<string> CollectedRevenues = new List<string>();
	}

	[Serializable]
	public class NameCountStruct
	{
		public string Name;
		public int Count;
	}

	/// <summary>
	/// The same wrapper serves both as the payload of Command.CommandAddNewNotification and as an
	/// entry of SportsmanState.ActiveNotifications.
	/// </summary>
	[Serializable]
	public class NotificationContainer
	{
		public CommandMessgeBoxNotification CommandMessgeBoxNotification;
	}

	[Serializable]
	public class OnTierFightStatistics
	{
		public int TotalFight;
		public int WinFight;
		public int LoseFight;
		public int TryBossWin;
	}

	/// <summary>
	/// Styles and Weapons are lists of name/count pairs, not dictionaries, so finding the count for
	/// a name means searching the list by Name.
	/// </summary>
	[Serializable]
	public class PlayerStatistics
	{
		public int TotalExperience;
		public int TotalMoney;
		public List<NameCountStruct> Styles = new List<NameCountStruct>();
		public List<NameCountStruct> Weapons = new List<NameCountStruct>();
	}

	[Serializable]
	public class PvpPlayerData
	{
		public int UserId;
		public EloPlayer Rating;
	}

	[Serializable]
	public class PvpState
	{
		/// <summary>
		/// Each opponent is a full SportsmanState that has its own PvpState field, so serialized
		/// states can hold whole opponent states nested inside them.
		/// </summary>
		public List<SportsmanState> Opponents = new List<SportsmanState>();
	}

	/// <summary>
	/// Players pairs each user id with an EloPlayer rating, while Opponents holds bare int user
	/// ids.
	/// </summary>
	[Serializable]
	public class PvpTournamentData
	{
		public List<PvpPlayerData> Players = new List<PvpPlayerData>();
		public List<int> Opponents = new List<int>();
		public int FightsRemain;
		public long BeginTimestamp;
	}

	[Serializable]
	public class QuestLogicData
	{
		public EloRatingGameResult LastGameResult;
		public BattleActionType LastUsedAction;
	}

	[Serializable]
	public class QuestState
	{
		public string Id;
		/// <summary>
		/// Completed is an int count, unlike the bool ClubMissionState.Completed.
		/// </summary>
		public int Completed;
		public long Timestamp;
		public bool CompleteRegistred;
		public bool RevenueUsed;
	}

	[Serializable]
	public class SocialPlayer
	{
		public string FirstName;
		public string Icon;
	}

	[Serializable]
	public class StyleGroupState
	{
		public string StyleGroupId;
		public int Exp;
	}

	[Serializable]
	public class WinStatistics
	{
		public int TotalPVEBattles;
		public int TotalPVPBattles;
		public int WinsInPVE;
		public int WinsInPVP;
		public int WinsInTournament;
		public int CurrentWinStreak;
		public int MaxWinStreak;
		public bool StatisticsResetShowed;
		public List<WinWithStyleGroup> WinsWithStyleGroup = new List<WinWithStyleGroup>();
	}

	[Serializable]
	public class WinWithStyleGroup
	{
		public string StyleGroupId;
		public int Amount;
	}
}
