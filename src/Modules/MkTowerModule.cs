/*
 * Runs the tower challenge: a run through campaign levels of tiers MkT1, MkT2 and MkT3 in that
 * order, grouped four per tower level. State.MkTowerState.TotalWins is both the win count of the
 * current run and the index of the next level, and the tower level and position within it are
 * derived from it. A run starts by spending one tower energy point, and each ContestWon adds
 * leaderboard points and hands out one-time rewards. A defeat or clearing every level ends the run
 * and resets the count, while leaderboard points and collected rewards carry over between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogic.Utils;

namespace DraviBex.SharedLogic.Modules
{
    public class MkTowerModule
    {
        private const int BronzeLevel = 0;
        private const int SilverLevel = 1;
        private const int GoldLevel = 2;
        
        /// <summary>
        /// Percent added to a win's points for each contest already won in the run.
        /// </summary>
        private const int EventModifier = 10;

        private const int VictoryLeaderboardPoints = 100;
        private const int FlawlessVictoryLeaderboardPoints = 100;
        private const int PuncturesLeaderboardPoints = 10;
        private const int BlockLeaderboardPoints = 5;

        private const int BronzeLeaderboardPoints = 500;
        private const int SilverLeaderboardPoints = 500;
        private const int GoldLeaderboardPoints = 500;

        private const int ContestsInTowerLevel = 4;
        
        private const int MoneyPerLevel = 50;
        
        private readonly SharedLogicCore _sharedLogicCore;

        /// <summary>
        /// Level ids of tiers MkT1, MkT2 and MkT3 in that order, each tier keeping the order of
        /// Defs.LevelDefs; TotalWins indexes into this list.
        /// </summary>
        private readonly List<string> _events;
        public string CurrentLevelId => _events[_sharedLogicCore.State.MkTowerState.TotalWins];
        public bool IsStarted => _sharedLogicCore.State.MkTowerState.ChallengeStarted;
        public int TotalWins => _sharedLogicCore.State.MkTowerState.TotalWins;
        public long LeaderbardPoints => _sharedLogicCore.State.MkTowerState.LeaderbardPoints;

        public List<string> TowerEvents
        {
            get
            {
                var result = new List<string>();
                // Example: TotalWins 5 gives tower level 1 and start index 4, so ids 4 to 7. The
                // list must hold at least startIndex + 4 ids, or the indexer throws.
                var startIndex = TowerLevel * ContestsInTowerLevel;
                for (int i = startIndex; i < startIndex + ContestsInTowerLevel; i++)
                {
                    result.Add(_events[i]);
                }
                return result;
            }
        }
        /// <summary>
        /// True for the fourth contest of a tower level (event index 3), which earns the level
        /// bonus and tower money.
        /// </summary>
        public bool IsBeforeNewTowerLevel => (CurrentEventIndex + 1) % ContestsInTowerLevel == 0;

        public int LastWinLeaderboardPointsBonus
        {
            get => _sharedLogicCore.State.MkTowerState.LastWinLeaderboardPointsBonus;
            set => _sharedLogicCore.State.MkTowerState.LastWinLeaderboardPointsBonus = value;
        }

        /// <summary>
        /// Example: TotalWins 9 gives level 2 (MkT3) and event index 1. TowerTier throws from level
        /// 3 on.
        /// </summary>
        public int TowerLevel => _sharedLogicCore.State.MkTowerState.TotalWins / ContestsInTowerLevel;
        public CampaignTier TowerTier
        {
            get
            {
                switch (TowerLevel)
                {
                    case BronzeLevel: return CampaignTier.MkT1;
                    case SilverLevel: return CampaignTier.MkT2;
                    case GoldLevel: return CampaignTier.MkT3;
                    default:
                        throw new Exception("Invalid tower level " + TowerLevel);
                }
            }
        }
        public int CurrentEventIndex => _sharedLogicCore.State.MkTowerState.TotalWins % ContestsInTowerLevel;

        public Action<bool> TowerWon = x => { };
        public Action TowerLost = () => { };
        
        public MkTowerModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
            if (_sharedLogicCore.State.MkTowerState == null)
            {
                _sharedLogicCore.State.MkTowerState = new MkTowerState();
            }
            var eventsByTier = new Dictionary<CampaignTier, List<string>>
            {
                { CampaignTier.MkT1, new List<string>() },
                { CampaignTier.MkT2, new List<string>() },
                { CampaignTier.MkT3, new List<string>() }
            };
            foreach (var campaignLevelDef in _sharedLogicCore.Defs.LevelDefs)
            {
                if (eventsByTier.ContainsKey(campaignLevelDef.Tier))
                {
                    eventsByTier[campaignLevelDef.Tier].Add(campaignLevelDef.Id);
                }
            }

            _events = new List<string>();
            _events.AddRange(eventsByTier[CampaignTier.MkT1]);
            _events.AddRange(eventsByTier[CampaignTier.MkT2]);
            _events.AddRange(eventsByTier[CampaignTier.MkT3]);
        }
        public void BattleStarted()
        {
            _sharedLogicCore.State.MkTowerState.BattleStarted = true;
        }
        public void EnteredMkTower(long timestamp)
        {
            // A battle still flagged as started on re-entry counts as a lost contest and ends the
            // run.
            if (_sharedLogicCore.State.MkTowerState.BattleStarted)
            {
                ContestDefeat();
            }
            _sharedLogicCore.State.MkTowerState.BattleStarted = false;
        }
        public void StartContest(DateTime commandTimestamp)
        {
            // Spend throws when no tower energy is left, before the run is marked started. While
            // "Tokens" is locked, no energy is taken.
            _sharedLogicCore.Context.MkEnergy.Spend(commandTimestamp, 1);
            _sharedLogicCore.State.MkTowerState.ChallengeStarted = true;
            _sharedLogicCore.State.MkTowerState.TotalWins = 0;
        }

        private int CalculateVictoryPoints(bool flawlessVictory, int punctures, int blocks)
        {
            // Base points for any win.
            int victoryPoints = VictoryLeaderboardPoints;
            if (flawlessVictory)
            {
                victoryPoints += FlawlessVictoryLeaderboardPoints;
            }
            victoryPoints += punctures * PuncturesLeaderboardPoints;
            victoryPoints += blocks * BlockLeaderboardPoints;
            // Bonus for the last contest of a tower level.
            if (IsBeforeNewTowerLevel)
            {
                switch (TowerLevel)
                {
                    case BronzeLevel:
                        victoryPoints += BronzeLeaderboardPoints;
                        break;
                    case SilverLevel:
                        victoryPoints += SilverLeaderboardPoints;
                        break;
                    case GoldLevel:
                        victoryPoints += GoldLeaderboardPoints;
                        break;
                    default:
                        throw new Exception("Invalid tower level " + TowerLevel);
                }
            }
            
            // An integer percentage bonus on the running total. Example: a flawless win with 3
            // punctures and 2 blocks on the fourth bronze contest, with TotalWins 3, gives 100 +
            // 100 + 30 + 10 = 240. The level bonus raises that to 740, and 10 × 740 × 3 / 100 =
            // 222 more gives 962.
            victoryPoints += EventModifier * victoryPoints * TotalWins / 100;
            return victoryPoints;
        }

        public void ContestWon(bool flawlessVictory, int punctures, int blocks, DateTime timestamp)
        {
            // Scored before TotalWins is incremented, so the level bonus and percentage refer to
            // the contest just won.
            LastWinLeaderboardPointsBonus = CalculateVictoryPoints(flawlessVictory, punctures, blocks);
            _sharedLogicCore.State.MkTowerState.LeaderbardPoints += LastWinLeaderboardPointsBonus;
            // Every mktower tournament step whose MaxRating is now strictly below the total points
            // pays its revenue once. The id is stored in CollectedRevenues, so later wins and
            // later runs skip it.
            foreach (var stepDef in _sharedLogicCore.Defs.TournamentSteps.Where(step => step.TournamentId == "mktower"))
            {
                if (_sharedLogicCore.State.MkTowerState.CollectedRevenues.Contains(stepDef.RevenueId) == false
                    && stepDef.MaxRating < _sharedLogicCore.State.MkTowerState.LeaderbardPoints)
                {
                    var revenue = _sharedLogicCore.Defs.Revenues.First(def => def.Id == stepDef.RevenueId);
                    RevenueUtils.GiveRevenue(_sharedLogicCore, revenue, timestamp);
                    _sharedLogicCore.State.MkTowerState.CollectedRevenues.Add(revenue.Id);
                    if (string.IsNullOrEmpty(revenue.LockerId) == false)
                    {
                        // Locks carried by these rewards are announced through
                        // CampaignModule.OnLockerUnlocked.
                        _sharedLogicCore.Context.CampaignModule.OnLockerUnlocked(revenue.LockerId);
                    }
                }
            }
            // The won level's own revenue is also given at most once across all runs.
            var currentLevel = _sharedLogicCore.Defs.LevelDefs.First(def => def.Id == CurrentLevelId);
            if (string.IsNullOrEmpty(currentLevel.RevenueId) == false
                && _sharedLogicCore.State.MkTowerState.CollectedRevenues.Contains(currentLevel.RevenueId) == false)
            {
                var revenue = _sharedLogicCore.Defs.Revenues.First(def => def.Id == currentLevel.RevenueId);
                RevenueUtils.GiveRevenue(_sharedLogicCore, revenue, timestamp);
                _sharedLogicCore.State.MkTowerState.CollectedRevenues.Add(revenue.Id);
                if (string.IsNullOrEmpty(revenue.LockerId) == false)
                {
                    _sharedLogicCore.Context.CampaignModule.OnLockerUnlocked(revenue.LockerId);
                }
            }

            if (IsBeforeNewTowerLevel)
            {
                // Pays 50 per tower level index: nothing for bronze, 50 for silver, 100 for gold.
                _sharedLogicCore.Context.MoneyModule.AddTowerMoney(MoneyPerLevel * TowerLevel);
            }
            
            _sharedLogicCore.State.MkTowerState.TotalWins++;
            
            if (_sharedLogicCore.State.MkTowerState.TotalWins >= _events.Count)
            {
                // TowerWon receives the completion flag as it was before this win. It is false the
                // first time the whole tower is cleared and true afterwards.
                TowerWon(_sharedLogicCore.State.MkTowerState.TowerCompleted);
                _sharedLogicCore.State.MkTowerState.TowerCompleted = true;
                ContestFinished();
            }

            _sharedLogicCore.State.MkTowerState.BattleStarted = false;
        }

        public void ContestDefeat()
        {
            // LeaderbardPoints and CollectedRevenues are kept; only the battle flag, the run's
            // start flag and the win count reset.
            TowerLost();
            _sharedLogicCore.State.MkTowerState.BattleStarted = false;
            ContestFinished();
        }

        private void ContestFinished()
        {
            _sharedLogicCore.State.MkTowerState.ChallengeStarted = false;
            _sharedLogicCore.State.MkTowerState.TotalWins = 0;
        }
    }
}
