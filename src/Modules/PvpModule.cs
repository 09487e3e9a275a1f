/*
 * Runs the rotating PvP tournaments and keeps the PvP opponent state. UpdateCurrentTournamentId
 * moves to the next tournament once 24 hours have passed since the stored begin timestamp, then
 * pins that timestamp to midnight of the current day. The next tournament is the first
 * later-ordered one in the same or a higher group that is unlocked and whose prizes the player
 * does not already own. AddTournamentRating adds rating within the tournament's range and finds
 * the step for the old and the new rating. When a higher step or the top is reached, it grants
 * revenues and raises the prize and completion events.
 */
using DraviBex.SharedLogic;
using System;
using DraviBex.SharedLogic.Defs;
using System.Linq;
using DraviBex.SharedLogicBase;
using DraviBex.FencingSerialization;
using S = DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class PvpModule
    {
        /// <summary>
        /// Compared with the hours elapsed since CurrentTournamentBeginTimestamp; the tournament
        /// definition's Duration feeds only TimeToNextTournament.
        /// </summary>
        public const int HOURS_TO_UPDATE_TOURNAMENT = 24;

        public Action OnChangeTournament = () => { };
        public Action<string> OnGetPrize = stepId => { };
        public Action<DateTime> OnCompleteTournament = dateTime => { };

        private SharedLogicCore _sharedLogicCore;
        public PvpModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        internal void UpdateCurrentTournamentId(DateTime currentTime)
        {
            if (IsTimeToUpdateTournament(currentTime))
            {
                SelectNextTournament(currentTime);
                OnChangeTournament();
            }
            // This runs on every call, even without a switch, so the begin time always snaps to
            // midnight of currentTime's day. For example, a call at 15:00 sets it to 00:00 that
            // day, and the switch then happens on the first call dated on a later day.
            _sharedLogicCore.State.CurrentTournamentBeginTimestamp = GetCurrentDayStartTimestamp(currentTime).Ticks;
        }

        public bool IsTimeToUpdateTournament(DateTime currentTime)
        {
            return CurrentTournamentSpentTime(currentTime).TotalHours >= HOURS_TO_UPDATE_TOURNAMENT;
        }
        
        private void SelectNextTournament(DateTime currentTime)
        {
            _sharedLogicCore.Log("Switch to next tournament from " + CurrentTournamentId);
            // Rating and reached step reset to zero for the new tournament before the id changes.
            _sharedLogicCore.State.CurrentTournamentPRating = 0;
            _sharedLogicCore.State.ReachedTournamentStep = 0;
            _sharedLogicCore.State.CurrentTournamentBeginTimestamp = GetCurrentDayStartTimestamp(currentTime).Ticks;
            // NextTournamentId reads CurrentTournamentId, so the next id is worked out from the
            // outgoing tournament before it is replaced.
            _sharedLogicCore.State.CurrentTournamentId = NextTournamentId;
            _sharedLogicCore.Log("Current tournament: " + CurrentTournamentId);
        }

        private string NextTournamentId
        {
            get
            {
                var currentTournamentId = CurrentTournamentId;
                var defs = _sharedLogicCore.Defs;
                var currentTournamentDef = defs.Tournaments.First(x => x.Id == currentTournamentId);
                // Candidates are tournaments whose group is not lower than the current one, none
                // of whose step revenue lockers is already unlocked, and all of whose locker-list
                // lockers are unlocked.
                var unlockedTournaments = defs.Tournaments.Where(tournamentDef => tournamentDef.Group >= currentTournamentDef.Group &&
                !IsHaveTournamentPrize(tournamentDef) && IsTournamentUnlocked(tournamentDef)).ToList();

                // Takes the first candidate in definition order with a higher Order than the
                // current tournament. If there is none, it falls back to the last tournament in
                // the definitions, without checking whether that one is locked or already prized.
                var nextTournamentDef = unlockedTournaments.FirstOrDefault(x => x.Order > currentTournamentDef.Order)
                    ?? defs.Tournaments.Last();
                _sharedLogicCore.Log("NextTournamentId " + nextTournamentDef.Id);
                return nextTournamentDef.Id;
            }
        }

        private bool IsTournamentUnlocked(TournamentDef tournamentDef)
        {
            // A tournament whose LockersListId matches no entries counts as unlocked, because All
            // over an empty sequence is true.
            bool allLockerInListUnlocked = _sharedLogicCore.Defs.LockersList.Where(
                lockerListElement => lockerListElement.Id == tournamentDef.LockersListId
            ).All(lockerListDef => !_sharedLogicCore.Context.LockerModule.IsLocked(lockerListDef.LockerId));
            if(!allLockerInListUnlocked) {
                _sharedLogicCore.Log(tournamentDef.Id + " " + tournamentDef.LockersListId);
            }
            return allLockerInListUnlocked;
        }

        /// <summary>
        /// True as soon as any revenue of any step of this tournament names a locker the player has
        /// already unlocked; revenues with no locker are ignored.
        /// </summary>
        private bool IsHaveTournamentPrize(TournamentDef tournamentDef)
        {
            var steps = _sharedLogicCore.Defs.TournamentSteps.Where(x => x.TournamentId == tournamentDef.Id);
            foreach (var tournamentStepDef in steps)
            {
                var revenues = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == tournamentStepDef.RevenueId);
                foreach (var revenueDef in revenues)
                {
                    if (!string.IsNullOrEmpty(revenueDef.LockerId)
                        && !_sharedLogicCore.Context.LockerModule.IsLocked(revenueDef.LockerId)) return true;
                }
            }
            return false;
        }

        internal void SaveState(S.PvpState state)
        {
            // At most two opponents are accepted; more throws and leaves the stored state
            // unchanged.
            if (state.Opponents.Count > 2)
                throw new Exception("too much opponents");
            _sharedLogicCore.State.PvpState = state;
        }

        internal void SetFacebookOpponent(string facebookId)
        {
            _sharedLogicCore.State.FacebookOpponentId = facebookId;
        }

        /// <summary>
        /// Highest MaxRating among this tournament's steps, or 0 when it has none;
        /// AddTournamentRating uses it as the upper bound when clamping.
        /// </summary>
        private int GetMaxTournamentRating(string currentTournament)
        {
            var maxRating = 0;
            foreach (var tournamentStepDef in _sharedLogicCore.Defs.TournamentSteps.Where(x => x.TournamentId == currentTournament))
            {
                if (tournamentStepDef.MaxRating > maxRating)
                {
                    maxRating = tournamentStepDef.MaxRating;
                }
            }
            return maxRating;
        }

        internal void AddTournamentRating(int value, DateTime dateTime)
        {
            var currentTournament = CurrentTournamentId;
            var tournamentDef = _sharedLogicCore.Defs.Tournaments.First(x => x.Id == CurrentTournamentId);

            var currentRating = CurrentTournamentPRating;

            var maxRating = GetMaxTournamentRating(currentTournament);

            _sharedLogicCore.State.CurrentTournamentPRating =
                LordaraMathf.Clamp(_sharedLogicCore.State.CurrentTournamentPRating, 0, maxRating);

            // Step that contains the rating before the change. Each step covers MinRating to
            // MaxRating inclusive, and the first matching definition wins.
            var stepBefore = _sharedLogicCore.Defs.TournamentSteps.FirstOrDefault(
                x => x.TournamentId == currentTournament && x.MinRating <= currentRating && currentRating <= x.MaxRating);

            // The value may be negative, and the clamp keeps the result between 0 and the maximum.
            // For example, with a maximum of 300, 280 plus 50 gives 300 and 20 minus 50 gives 0.
            _sharedLogicCore.State.CurrentTournamentPRating += value;

            _sharedLogicCore.State.CurrentTournamentPRating =
                LordaraMathf.Clamp(_sharedLogicCore.State.CurrentTournamentPRating, 0, maxRating);

            var oldStep = _sharedLogicCore.State.ReachedTournamentStep;

            currentRating = _sharedLogicCore.State.CurrentTournamentPRating;

            var step = _sharedLogicCore.Defs.TournamentSteps.FirstOrDefault(
                x => x.TournamentId == currentTournament && x.MinRating <= currentRating && currentRating <= x.MaxRating);

            // Both the old and the new rating must fall inside a step of this tournament;
            // otherwise the call throws, after the new rating has already been stored.
            if (stepBefore == null || step == null)
            {
                throw new Exception("Can't find tournament step for rating = " + currentRating + " and tournamentId = " + currentTournament);
            }

            // A step counts as reached when the new step is above both the old rating's step and
            // the highest step reached so far, so dropping and climbing back does not pay twice.
            // Victory means the rating is at the maximum while ReachedTournamentStep equals the
            // current step, e.g. max 300, top step 3, reached 3. Storing step + 1 then blocks both
            // conditions on later calls.
            bool isReached = stepBefore.Step < step.Step && oldStep < step.Step;
            bool isVictory = maxRating == _sharedLogicCore.State.CurrentTournamentPRating && oldStep == step.Step;
            if (isReached || isVictory)
            {
                _sharedLogicCore.State.ReachedTournamentStep = step.Step;
                if (isVictory)
                {
                    _sharedLogicCore.State.ReachedTournamentStep = step.Step + 1;
                    OnCompleteTournament(dateTime);
                }

                // The revenues paid are those of stepBefore, the step the rating just left, and
                // each goes to QuestModule.GiveRevenue; OnGetPrize also receives that step's id.
                var revenues = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == stepBefore.RevenueId);
                foreach (var revenueDef in revenues)
                {
                     _sharedLogicCore.Context.QuestModule.GiveRevenue(revenueDef, dateTime);
                }
                _sharedLogicCore.Log("YOU GOT PRIZE FOR TOURNAMENT STEP COMPLETION");
                OnGetPrize(stepBefore.Id);
            }
        }

        public int CurrentTournamentPRating
        {
            get { return _sharedLogicCore.State.CurrentTournamentPRating; }
        }

        /// <summary>
        /// Step that contains the stored rating, or null when no step of the current tournament
        /// covers it.
        /// </summary>
        public TournamentStepDef CurrentTournamentStep
        {
            get
            {
                var currentRating = _sharedLogicCore.State.CurrentTournamentPRating;
                var step = _sharedLogicCore.Defs.TournamentSteps.FirstOrDefault(
                    x => x.TournamentId == CurrentTournamentId && x.MinRating <= currentRating && currentRating <= x.MaxRating);
                return step;
            }
        }

        public string FacebookOpponentId
        {
            get
            {
                return _sharedLogicCore.State.FacebookOpponentId;
            }
        }

        /// <summary>
        /// Returns FencingSerializer.Clone of the stored state; SaveState is the path that writes a
        /// new one.
        /// </summary>
        public S.PvpState GetState()
        {
            return FencingSerializer.Clone(_sharedLogicCore.State.PvpState);
        }

        public string CurrentTournamentId
        {
            get { return (string)_sharedLogicCore.State.CurrentTournamentId.Clone(); }
        }

        /// <summary>
        /// Uses the definition's Duration in seconds, not HOURS_TO_UPDATE_TOURNAMENT, so the result
        /// need not match when the switch happens; it turns negative once the duration has passed.
        /// </summary>
        public TimeSpan TimeToNextTournament(DateTime currentTime)
        {
            return TotalTournamentDuration - CurrentTournamentSpentTime(currentTime);
        }

        private DateTime GetCurrentDayStartTimestamp(DateTime currentTime)
        {
            // Drops the time of day and gives a DateTime of Unspecified kind; only its Ticks are
            // stored, and CurrentTournamentSpentTime reads them back.
            return new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0);
        }

        private TimeSpan CurrentTournamentSpentTime(DateTime currentTime)
        {
            return currentTime - new DateTime(_sharedLogicCore.State.CurrentTournamentBeginTimestamp);
        }

        private TimeSpan TotalTournamentDuration
        {
            get
            {
                var tournamentDef = _sharedLogicCore.Defs.Tournaments.First(
                    x => x.Id == _sharedLogicCore.State.CurrentTournamentId);
                return TimeSpan.FromSeconds(tournamentDef.Duration);
            }
        }

        public string LastVisitedPvpTournamentId
        {
            get 
            { 
                return _sharedLogicCore.State.LastVisitedTournamentId.Clone().ToString(); 
            }
        }
    }
}
