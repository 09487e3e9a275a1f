/*
 * Grants a chain of daily rewards, each becoming due 24 hours after the last one. Each grant
 * advances a zero-based index, and that index plus one is the day looked up in the reward
 * definitions. Timestamps are DateTime ticks, both for the stored stamp and for the argument.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;

namespace DraviBex.SharedLogic.Modules
{
	public class DailyRewardsModule
	{
		private readonly SharedLogicCore _sharedLogicCore;

		public const int HOURS_BETWEEN_REWARD = 24;

		public DailyRewardsModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
		}

		public event Action<RevenueDef> OnDailyRewardGiven = delegate {};

		/// <summary>
		/// A reward is due only after the Customization menu was visited, outside an unlock tier
		/// sequence, while rewards remain, and once at least 24 hours of ticks have passed since
		/// the stored stamp.
		/// </summary>
		public bool IsDailyRewardTime(long timestamp) {
			if (!_sharedLogicCore.State.VisitedMenus.Contains ("Customization"))
				return false;
			if (_sharedLogicCore.State.IsUnlockTierSequenceActive)
				return false;
			if (_sharedLogicCore.State.DailyRewardIdx >= _sharedLogicCore.Defs.DailyRewards.Count)
				return false;
			long previousTimestamp = _sharedLogicCore.State.DailyRewardTimestamp;
			TimeSpan span = new TimeSpan (timestamp - previousTimestamp);
			return span.TotalHours >= HOURS_BETWEEN_REWARD;
		}

		/// <summary>
		/// One-based: index 0 means day 1.
		/// </summary>
		public int GetCurrentDay()
		{
			return _sharedLogicCore.State.DailyRewardIdx + 1;
		}

		/// <summary>
		/// Looks up the reward for the current day without granting it. Returns null when no
		/// definition matches.
		/// </summary>
		public RevenueDef GetCurrentRevenueDef()
		{
			return GetRevenueDefByIdx (GetCurrentDay ());
		}

		private RevenueDef GetRevenueDefByIdx(int dayIdx)
		{
			DailyRewardDef rewardDef = _sharedLogicCore.Defs.DailyRewards.FirstOrDefault (x => x.Day == dayIdx);
			if (rewardDef == null)
				return null;
			RevenueDef revenueDef = _sharedLogicCore.Defs.Revenues.FirstOrDefault (x => x.Id == rewardDef.RevenueId);
			if (revenueDef == null) {
				_sharedLogicCore.Log ("Error: revenue def is null");
				return null;
			}
			return revenueDef;
		}

		/// <summary>
		/// Sets the baseline stamp, so the first reward comes due 24 hours later.
		/// </summary>
		internal void SetFirstStamp(long timestamp)
		{
			_sharedLogicCore.State.DailyRewardTimestamp = timestamp;
		}

		/// <summary>
		/// Wraps the index modulo the reward count so the chain can be replayed, then grants
		/// without the time checks.
		/// </summary>
		internal void DebugGiveDailyReward(long timestamp)
		{
			int dayIdx = _sharedLogicCore.State.DailyRewardIdx;
			int count = _sharedLogicCore.Defs.DailyRewards.Count;
			dayIdx %= count;
			_sharedLogicCore.State.DailyRewardIdx = dayIdx;
			DoGiveDailyReward (timestamp);
		}

		internal void TryGiveDailyReward(long timestamp)
		{
			if (IsDailyRewardTime (timestamp)) {
				DoGiveDailyReward (timestamp);
			}
		}

		/// <summary>
		/// Storing the day number as the new index advances the chain: index 0 grants day 1 and
		/// leaves the index at 1. Once the index equals the reward count, IsDailyRewardTime stays
		/// false. A missing definition returns without changing the stamp or the index.
		/// </summary>
		private void DoGiveDailyReward(long timestamp) {
			int dayIdx = GetCurrentDay ();
			_sharedLogicCore.Log ("Gonna give reward: " + dayIdx);
			DailyRewardDef rewardDef = _sharedLogicCore.Defs.DailyRewards.FirstOrDefault (x => x.Day == dayIdx);
			if (rewardDef == null)
				return;
			RevenueDef revenueDef = _sharedLogicCore.Defs.Revenues.FirstOrDefault (x => x.Id == rewardDef.RevenueId);
			if (revenueDef == null) {
				_sharedLogicCore.Log ("Error: revenue def is null");
				return;
			}
			RevenueUtils.GiveRevenue (_sharedLogicCore, revenueDef, new DateTime(timestamp));
			_sharedLogicCore.State.DailyRewardTimestamp = timestamp;
			_sharedLogicCore.State.DailyRewardIdx = dayIdx;
			OnDailyRewardGiven (revenueDef);
			return;
		}
	}
}
