/*
 * Tracks one refilling resource pool, whose stored state is an amount plus a tick time from which
 * refill is counted. The current value is derived on each read by adding one point per elapsed
 * refill interval, capped at a maximum that a banner perk may scale. Spending, buying and adding
 * write back a new amount and, where needed, a new timestamp, so that partial progress toward the
 * next point is kept. Spending is skipped entirely while the "Tokens" locker is locked.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.SharedLogicBase;
using S = DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class Energy
    {
        private readonly S.EnergyState _state;
        private readonly EnergyDef _def;
        private readonly SharedLogicCore _sharedLogicCore;
        private readonly S.EnergyType _energyType;
        public Action<S.EnergyType> OnBuyEnergy = e => { };
        public Action<S.EnergyType> OnBuyEnergyWithInapp = e => { };

        public Energy(SharedLogicCore sharedLogicCore, S.EnergyState state, S.EnergyType energyType)
        {
            _state = state;
            var energyTag = energyType.ToString();
            // First throws when no energy definition carries this type's name as its EnergyTag.
            _def = sharedLogicCore.Defs.Energy.First(x => energyTag == x.EnergyTag);
            _sharedLogicCore = sharedLogicCore;
            _energyType = energyType;
        }

        public bool Have(DateTime time, int amount)
        {
            return GetCurrentAmount(time) >= amount;
        }

        /// <summary>
        /// While LockerModule reports "Tokens" as locked, Spend returns without changing anything.
        /// </summary>
        public bool IsEnergyFree => _sharedLogicCore.Context.LockerModule.IsLocked("Tokens");

        internal void ResetSpentTimestamp(DateTime time)
        {
            // Folds time-restored points into the stored amount and restarts refill timing from
            // now, discarding partial progress. The clamp uses MaxEnergy, so perk-granted points
            // are kept.
            _state.Amount = LordaraMathf.Clamp(GetCurrentAmount(time), 0, MaxEnergy);
            _state.LastSpentTimestamp = time.Ticks;
        }

        internal void Spend(DateTime time, int amount)
        {
            if (IsEnergyFree)
                return;
            // A negative amount is spent as its absolute value.
            amount = LordaraMathf.Abs(amount);
            var currentAmount = GetCurrentAmount(time);
            currentAmount -= amount;
            if (currentAmount < 0)
            {
                // On failure the state is untouched, because nothing has been written yet.
                throw new Exception("Not enough energy");
            }
            _state.Amount = currentAmount;
            // The stored amount now includes points restored by time, so the timestamp must be
            // rebased. If the pool was below max before spending, the timestamp moves back by the
            // progress already made toward the next point. With a 600 s interval and 1500 s since
            // the old timestamp, that progress is 300 s, so the next point still arrives 300 s
            // from now. A pool that was full starts a fresh interval now.
            if (currentAmount + amount < MaxEnergy)
            {
                _state.LastSpentTimestamp = time.Ticks - DurationFromLastFill(time).Ticks;
            }
            else
            {
                _state.LastSpentTimestamp = time.Ticks;
            }
        }

        internal void BuyFullEnergy(DateTime time)
        {
            // With too little Real currency nothing happens and no event fires.
            if (_sharedLogicCore.Context.MoneyModule.Real >= _def.RefillCost)
            {
                // Comparing RealInapp before and after SpendReal shows whether the purchase drew
                // on the in-app portion. Only then does OnBuyEnergyWithInapp fire, and it fires
                // before OnBuyEnergy.
                var realInappBefore = _sharedLogicCore.State.RealInapp;
                _sharedLogicCore.Context.MoneyModule.SpendReal(_def.RefillCost);
                if (realInappBefore > _sharedLogicCore.State.RealInapp)
                {

                    OnBuyEnergyWithInapp.Invoke(_energyType);
                }

                SetFullEnergy(time);
                OnBuyEnergy.Invoke(_energyType);
            }
        }

        internal void AddEnergy(int amount)
        {
            // Caps at MaxEnergy but leaves the timestamp unchanged, so time already elapsed still
            // counts on the next read.
            _state.Amount = Math.Min(MaxEnergy, _state.Amount + amount);
        }

        internal void SetFullEnergy(DateTime time)
        {
            _state.Amount = MaxEnergy;
            _state.LastSpentTimestamp = time.Ticks;
        }

        /// <summary>
        /// Example: stored amount 2, interval 600 s and 1500 s since the timestamp give 2 + 2 = 4,
        /// then clamped to 0..MaxEnergy. A timestamp in the future gives negative elapsed time and
        /// fewer points, but never below 0.
        /// </summary>
        public int GetCurrentAmount(DateTime time)
        {
            var currentAmount = _state.Amount;
            var lastSpent = new DateTime(_state.LastSpentTimestamp);
            var span = time - lastSpent;
            var elapsedSeconds = span.TotalSeconds;
            var elapsedPointEnergy = elapsedSeconds / _def.OnePointRefillDurationSeconds;
            int elapsedEnergy = (int)elapsedPointEnergy;
            int restoredAmount = elapsedEnergy + currentAmount;
            currentAmount = LordaraMathf.Clamp(restoredAmount, 0, MaxEnergy);
            return currentAmount;
        }

        internal void IncreaseEnergy()
        {
            // Unlike AddEnergy, this has no cap, so the stored amount can exceed MaxEnergy.
            _state.Amount++;
        }

        public bool IsFullEnergy(DateTime time)
        {
            // These checks use Amount rather than GetCurrentAmount. Amount adds restored points
            // only up to the number missing and applies no lower clamp.
            return Amount(time) == MaxEnergy;
        }

        public bool IsNoAnyEnergy(DateTime time)
        {
            return Amount(time) == 0;
        }

        public string TimeToRefillText(DateTime time)
        {
            var spanToNext = SpanToNextRefill(time);
            return TimeSpanUtils.ToPrettyStringWithSeconds(spanToNext);
        }

        public int MaxEnergy
        {
            get
            {
                // Example: MaximumEnergy 5 with an EnergyMax perk coefficient of 1.2 gives 6;
                // without that perk the definition value is used.
                var maxEnergyCoeff = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.EnergyMax);
                if (maxEnergyCoeff.HasValue)
                {
                    return LordaraMathf.RoundToInt(_def.MaximumEnergy * maxEnergyCoeff.Value);
                }

                return _def.MaximumEnergy;
            }
        }

        private DateTime LastSpentTimestamp
        {
            get { return new DateTime(_state.LastSpentTimestamp); }
        }

        private TimeSpan OnePointRefillDuration
        {
            get
            {
                return TimeSpan.FromSeconds(_def.OnePointRefillDurationSeconds);
            }
        }

        private TimeSpan GetDurationFromLastSpent(DateTime time)
        {
            return time - LastSpentTimestamp;
        }

        private TimeSpan DurationFromLastFill(DateTime time)
        {
            // The remainder of elapsed time modulo one interval, which is the progress already
            // made toward the next point.
            return TimeSpan.FromMilliseconds(GetDurationFromLastSpent(time).TotalMilliseconds % OnePointRefillDuration.TotalMilliseconds);
        }

        public TimeSpan SpanToNextRefill(DateTime time)
        {
            return OnePointRefillDuration - DurationFromLastFill(time);
        }

        public TimeSpan TimeToFullTank(DateTime time)
        {
            // Counts missing points from the current amount, so a full pool needs no time. The first
            // point arrives after SpanToNextRefill and each further point takes a full interval.
            // Example: max 5, current 2, a 600 s interval and 200 s into it give 400 s + 2 × 600 s = 1600 s.
            var missingEnergy = MaxEnergy - GetCurrentAmount(time);
            if (missingEnergy <= 0)
                return TimeSpan.Zero;
            double millisecondsToFillAllEnegry = (missingEnergy - 1) * OnePointRefillDuration.TotalMilliseconds;
            return SpanToNextRefill(time) + TimeSpan.FromMilliseconds(millisecondsToFillAllEnegry);
        }

        private int EmptyEnergyAmount => MaxEnergy - _state.Amount;

        private int AmountRestoredByTime(DateTime time)
        {
            var res = GetDurationFromLastSpent(time).Ticks / OnePointRefillDuration.Ticks;
            // Caps restored points at the number missing, so Amount tops out at MaxEnergy when the
            // stored amount is within range.
            return res > EmptyEnergyAmount ? EmptyEnergyAmount : (int)res;
        }

        public int Amount(DateTime time)
        {
            return _state.Amount + AmountRestoredByTime(time);
        }

        public void DebugSpendEnergy()
        {
        }
    }
}
