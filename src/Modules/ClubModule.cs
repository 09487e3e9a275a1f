/*
 * Runs club missions. Slots are filled with random missions, and the player starts one with a list
 * of friends. The win or loss is rolled at the start and stored on the mission state. Completing a
 * mission clears its friends and records its id. Granting revenue picks a reward by chance among
 * those whose property or locker can still be obtained, removes the mission state and refills free
 * slots. All mission state lives in the shared core's ClubMissionStates list, and lookups by id
 * use First, so those calls expect the state to exist. Events report each step to listeners.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
	public class ClubModule
	{
		SharedLogicCore _sharedLogicCore;
		PerkModule _perkModule;

		public System.Action<string, int, int> OnMissionStarted = delegate {};
		public System.Action<string> OnMissionCompleted = delegate {};
		public System.Action<string> OnLockerUnlocked = delegate {};
		public System.Action<string> OnPropertyOwned = delegate {};
		public System.Action OnMissionsUpdate = delegate {};
		public System.Action<string, string> OnMoneyReceived = delegate {};

		public ClubModule (SharedLogicCore sharedLogicCore, PerkModule perkModule)
		{
			_sharedLogicCore = sharedLogicCore;
			_perkModule = perkModule;
		}

		/// <summary>
		/// The outcome is decided here, not at the end: one roll in [0, 1] is compared against the
		/// win probability and stored in Result, which GiveRevenue reads later. Friends are kept
		/// only as FacebookId strings and replace any earlier list. Example: probability 0.4 with a
		/// roll of 0.35 is a win, while a roll of 0.5 is a loss.
		/// </summary>
		internal void StartMission (string missionId, List<SportsmanState> friends, DateTime timestamp)
		{
			float rnd = _sharedLogicCore.Context.Random.RandomFloat(0f, 1f);
			ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId);
			missionState.Result = GetWinProbability (missionId, friends) >= rnd;
			missionState.Timestamp = timestamp.Ticks;
			missionState.WasStarted = true;
			missionState.Friends.Clear ();
			foreach(SportsmanState sportsmanState in friends) {
				missionState.Friends.Add(sportsmanState.FacebookId);
			}
			OnMissionStarted (missionId, friends.Count, GetLevelSum(friends));
		}


		/// <summary>
		/// Returns true as soon as any mission, completed or not, lists a friend id that is not a
		/// bot id.
		/// </summary>
		public bool HaveMissionsWithFriends()
		{
			for (int i = _sharedLogicCore.State.ClubMissionStates.Count - 1; i >= 0; i--) {
				ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates[i];
				for (int j = 0; j < missionState.Friends.Count; j++) {
					var friendId = missionState.Friends [j];
					if (IsBot(friendId))
						continue;
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// A friend counts as a bot when its id equals the Id of any level definition.
		/// </summary>
		private bool IsBot(string friendId)
		{
			return _sharedLogicCore.Defs.LevelDefs.Any (levelDef => levelDef.Id == friendId);
		}

		/// <summary>
		/// Walking backwards means RemoveAt(i) shifts only entries already visited. The break stops
		/// scanning a mission's friends once that mission is removed. Missions with only bot
		/// friends, or no friends, stay. The update event fires even when nothing was removed.
		/// </summary>
		internal void RemoveAllMissionsWithHumans()
		{
			for (int i = _sharedLogicCore.State.ClubMissionStates.Count - 1; i >= 0; i--) {
				ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates[i];
				for (int j = 0; j < missionState.Friends.Count; j++) {
					var friendId = missionState.Friends [j];
					if (IsBot(friendId))
						continue;
					_sharedLogicCore.State.ClubMissionStates.RemoveAt (i);
					break;
				}
			}
			OnMissionsUpdate ();
		}

		/// <summary>
		/// The mission state must still exist. The reward is granted only on a stored win, with
		/// callbacks raising the property, locker and money events. The state is removed either
		/// way, and its id goes to UpdateAvailableMissions so the freed slot gets a different
		/// mission.
		/// </summary>
		internal void GiveRevenue (string missionId, DateTime commandTimestamp)
		{
			ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId);
			if (missionState.Result) {
				string revenueId = ChooseRevenue (missionId);
				var revenueDef = _sharedLogicCore.Defs.Revenues.First (x => x.Id == revenueId);
				RevenueUtils.GiveRevenue (_sharedLogicCore, revenueDef, commandTimestamp,
					(r) => OnPropertyOwned (revenueDef.PropertyId),
					(r) => OnLockerUnlocked (revenueDef.LockerId),
					(r) => OnMoneyReceived (missionId, revenueDef.Id));
			}
			_sharedLogicCore.State.ClubMissionStates.Remove (missionState);
			UpdateAvailableMissions (missionId);
		}

		/// <summary>
		/// Returns the mission's revenue entries minus those that can no longer pay out: ones whose
		/// property is already owned, or whose locker is already not locked. An empty PropertyId or
		/// LockerId skips that check. Reverse iteration keeps the removal indices valid.
		/// </summary>
		public List<ClubMissionRevenue> GetPossibleRevenues(string missionId)
		{
			List<ClubMissionRevenue> revenues = _sharedLogicCore.Defs.ClubMissionRevenues.Where(x => x.MissionId == missionId).ToList();
			for (int i = revenues.Count - 1; i >= 0; i--) {
				var revenueDef = _sharedLogicCore.Defs.Revenues.First (x => x.Id == revenues [i].RevenueId);
				bool occupiedProperty = !string.IsNullOrEmpty( revenueDef.PropertyId ) && _sharedLogicCore.Context.PropertyModule.IsPropertyOwned (revenueDef.PropertyId);
				bool lockedLocker = !string.IsNullOrEmpty (revenueDef.LockerId) && !_sharedLogicCore.Context.LockerModule.IsLocked (revenueDef.LockerId);
				if (occupiedProperty || lockedLocker) {
					revenues.RemoveAt (i);
				}
			}
			return revenues;
		}

		/// <summary>
		/// Sorts candidates by ascending Priority and uses a single roll. The first candidate whose
		/// Chance is above the roll wins; otherwise the last, highest-priority one is used. Chances
		/// are compared directly, not summed. Example: Chances 0.3 then 0.6 with a roll of 0.5 pick
		/// the second, while a roll of 0.7 matches neither and falls back to the last.
		/// </summary>
		private string ChooseRevenue(string missionId)
		{
			List<ClubMissionRevenue> revenues = GetPossibleRevenues (missionId);
			revenues.Sort ((a, b) => a.Priority.CompareTo(b.Priority));
			float rnd = _sharedLogicCore.Context.Random.RandomFloat (0f, 1f);
			string chosenRevenue = null;
			for (int i = 0; i < revenues.Count; i++) {
				ClubMissionRevenue revenue = revenues [i];
				float threshold = revenue.Chance;
				if (rnd < threshold) {
					chosenRevenue = revenue.RevenueId;
					break;
				}
			}
			if (string.IsNullOrEmpty (chosenRevenue)) {
				chosenRevenue = revenues [revenues.Count - 1].RevenueId;
			}
			return chosenRevenue;
		}

		/// <summary>
		/// Gives each slot that is unlocked and not used by a current mission state one random
		/// mission of that slot. Missions already in state and lastMissionId are excluded. Returns
		/// early when no slot is free.
		/// </summary>
		public void UpdateAvailableMissions(string lastMissionId = null)
		{
			var lockerModule = _sharedLogicCore.Context.LockerModule;
			var slots = _sharedLogicCore.Defs.ClubMissionSlots.Where (s => !lockerModule.IsLocked (s.LockerId)).ToList();
			for (int i = slots.Count - 1; i >= 0; i--) {
				ClubMissionSlot slot = slots[i];
				for (int j = 0; j < _sharedLogicCore.State.ClubMissionStates.Count; j++) {
					ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates [j];
					ClubMission mission = _sharedLogicCore.Defs.ClubMission.First (x => x.Id == missionState.Id);
					if (mission.SlotId == slot.Id) {
						slots.RemoveAt (i);
					}
				}
			}
			if (slots.Count == 0) {
				return;
			}
			for (int i = 0; i < slots.Count; i++) {
				var slot = slots [i];
				ClubMission[] availableMissions = _sharedLogicCore.Defs.ClubMission.Where (x => 
					_sharedLogicCore.State.ClubMissionStates.All(y => y.Id != x.Id) &&
					x.Id != lastMissionId &&
					x.SlotId == slot.Id).ToArray();
				var rnd = _sharedLogicCore.Context.Random.RandomInt (0, availableMissions.Count ());
				ClubMission randomMission = availableMissions [rnd];
				_sharedLogicCore.State.ClubMissionStates.Add (new ClubMissionState { Id = randomMission.Id});
			}
		}

		/// <summary>
		/// Checks every mission state, including completed ones, though completion clears a
		/// mission's friend list.
		/// </summary>
		public bool IsFriendOccupied(string facebookId)
		{
			foreach (ClubMissionState missionState in _sharedLogicCore.State.ClubMissionStates) {
				if (missionState.Friends.Contains (facebookId)) {
					return true;
				}
			}
			return false;
		}

		public string GetFriendMissionId(string facebookId)
		{
			foreach (ClubMissionState missionState in _sharedLogicCore.State.ClubMissionStates) {
				if (missionState.Friends.Contains (facebookId)) {
					return missionState.Id;
				}
			}
			return null;
		}

		public bool IsFirstPlay(string missionId)
		{
			return !_sharedLogicCore.State.ClubCompletedMisttions.Contains (missionId);
		}

		public long StartTimestamp(string missionId)
		{
			ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId);
			return missionState.Timestamp;
		}

		/// <summary>
		/// Duration is in seconds and is scaled to ticks. The ?? applies to the whole 1 - coeff
		/// expression, so without the perk the factor is 1, and with it the factor is 1 minus the
		/// coefficient. Example: Duration 600 with a coefficient of 0.2 gives 600 × 10,000,000 ×
		/// 0.8 ticks, which is 480 seconds after the start.
		/// </summary>
		public long EndTimestamp(string missionId)
		{
			float speedUpCoeff = 1 - _perkModule.GetPercCoeff(PerkType.ClubMissionDurationPerc) ?? 1;
			ClubMission mission = _sharedLogicCore.Defs.ClubMission.First(x => x.Id == missionId);
			long missionDuration = (long)(mission.Duration * TimeSpan.TicksPerSecond * speedUpCoeff);
			return StartTimestamp(missionId) + missionDuration;
		}

		public bool GetResult(string missionId)
		{
			ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates.First(x => x.Id == missionId);
			return missionState.Result;
		}

		/// <summary>
		/// The level sum is divided by Difficulty × 100 and clamped to [0.1, 1]; an empty list
		/// returns 0 without the clamp. Example: two human friends at 20 each with Difficulty 1
		/// give 40/100 = 0.4, while bots alone sum to 0 and clamp to 0.1.
		/// </summary>
		public float GetWinProbability(string missionId, List<SportsmanState> friends)
		{
			if (friends.Count == 0) {
				return 0f;
			}
			float friendsLv = GetLevelSum (friends);
			ClubMission mission = _sharedLogicCore.Defs.ClubMission.First(x => x.Id == missionId);
			float probability = friendsLv / (mission.Difficulty * 100);
			return LordaraMathf.Clamp(probability, 0.1f, 1f);
		}

		/// <summary>
		/// Levels are fixed rather than read from the sportsman. Each non-bot friend adds 40 when
		/// the AdditionalLootTier1 perk coefficient is non-null and 20 otherwise, each bot adds 0,
		/// and a null entry throws.
		/// </summary>
		private int GetLevelSum(IEnumerable<SportsmanState> friends)
		{
			int sum = 0;
			foreach (SportsmanState friend in friends) {
				if (friend == null) {
					throw new System.Exception ("Null sportsmen state!");
				}
				int level = 0;
				var perc = _sharedLogicCore.Context.PerkModule.GetPercCoeff (PerkType.AdditionalLootTier1);
				var isBot = IsBot(friend.FacebookId);
				if (!isBot) {
					level = perc != null ? 40 : 20;
				}
				sum += level;
			}
			return sum;
		}

		public List<ClubMissionState> GetMissionsClone()
		{
			return _sharedLogicCore.State.ClubMissionStates.Clone ();
		}

		/// <summary>
		/// The Completed flag makes this run once per mission. Clearing Friends frees them for
		/// IsFriendOccupied and GetFriendMissionId. The id is added to the completed list only
		/// once, and IsFirstPlay reads that list. The state itself stays until GiveRevenue removes
		/// it.
		/// </summary>
		internal void CompleteMission(string missionId)
		{
			ClubMissionState missionState = _sharedLogicCore.State.ClubMissionStates.First (x => x.Id == missionId);
			if (!missionState.Completed) {
				missionState.Friends.Clear ();
				missionState.Completed = true;
				if (!_sharedLogicCore.State.ClubCompletedMisttions.Contains (missionId))
					_sharedLogicCore.State.ClubCompletedMisttions.Add (missionId);
				OnMissionCompleted (missionId);
			}
		}

		/// <summary>
		/// True while a completed mission is still in the state list waiting for its revenue.
		/// </summary>
		public bool HaveAnyCompletedMissions {
			get {
				return _sharedLogicCore.State.ClubMissionStates.Any (x => x.Completed);
			}
		}
	}
}
