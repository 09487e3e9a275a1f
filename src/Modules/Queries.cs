/*
 * Read-only accessors over the shared player state and its definitions. Most list and object
 * values come from FencingSerializer.Clone rather than being handed out as live state.
 */
using System.Collections.Generic;
using System.Linq;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogicBase;
using S = DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
	//kind'a selectors
	public class Queries
	{
		SharedLogicCore _sharedLogicCore;

		public Queries(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		public int UserId { get { return _sharedLogicCore.State.UserId; } }

		/// <summary>
		/// Callers receive a clone, so editing the list does not change State.OpenedActions.
		/// </summary>
		public List<S.BattleActionState> OpenedActions { get { return FencingSerializer.Clone<List<S.BattleActionState>>(_sharedLogicCore.State.OpenedActions); } }

		public S.PlayerChar Gender { get { return _sharedLogicCore.State.Character; } }

		/// <summary>
		/// string.Clone returns the same instance, which is harmless because strings are immutable.
		/// </summary>
		public string PlayerName { get { return (string)_sharedLogicCore.State.Name.Clone(); } }

		public string Country { get { return (string)_sharedLogicCore.State.Country.Clone(); } }

		public string Banner { get { return (string)_sharedLogicCore.State.Banner.Clone(); } }

		public List<S.QuestState> QuestStates { get { return FencingSerializer.Clone<List<S.QuestState>>(_sharedLogicCore.State.QuestState); } }

		public List<S.QuestState> PvpQuestStates
		{
			get
			{
				var quests = QuestStates;
				// Keeps only quest states whose definition has QuestClass Common. First throws if
				// a state's Id has no matching definition in Defs.Quests.
				return quests.Where(state => _sharedLogicCore.Defs.Quests.First(def => def.Id == state.Id).QuestClass == S.QuestClass.Common).ToList();
			}
		}

		/// <summary>
		/// Returned directly from the state, without a clone.
		/// </summary>
		public S.EloRatingGameResult LastBattleResult { get { return _sharedLogicCore.State.QuestLogicData.LastGameResult; } }

		/// <summary>
		/// Clones the entire state object, which costs far more than the other accessors.
		/// </summary>
		public S.SportsmanState DebugSportsmanState { get { return FencingSerializer.Clone<S.SportsmanState>(_sharedLogicCore.State); } }

		public bool IsEventTypePlayed(S.CampaignEventType eventType) { return _sharedLogicCore.State.EventTypes.Contains(eventType); }

		public bool IsUnlockTierSequenceActive() { return _sharedLogicCore.State.IsUnlockTierSequenceActive; }

		public int AchievementPoints { get { return _sharedLogicCore.State.AchievementPoints; } }

		public bool IsStatisticFlagSet(int flag) { return _sharedLogicCore.State.StatisticFlags.Contains(flag); }
	}
}
