/*
 * Records long-running player statistics on the shared state. These are totals of experience,
 * money and fights, per-weapon and per-style use counts, and win, loss and boss-attempt counters
 * for the current campaign tier. The constructor creates any missing statistics objects on the
 * state, so the getters and updaters can dereference them afterwards. Callers report events
 * through the Added and Finished methods. The favourite weapon and style are worked out from the
 * stored counts on every read.
 */
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Utils;
using System.Collections.Generic;
using S = DraviBex.SharedLogic.States;


namespace DraviBex.SharedLogic.Modules
{
    public class PlayerStatisticsModule
    {
        private readonly SharedLogicCore _sharedLogicCore;

        public int TotalExperience
        {
            get => _sharedLogicCore.State.PlayerStatistics.TotalExperience;
        }

        public int TotalMoney
        {
            get => _sharedLogicCore.State.PlayerStatistics.TotalMoney;
        }

        /// <summary>
        /// PlayerTotalFight lives directly on the state and counts every fight reported through
        /// FightAdded; TotalFight counts only the wins and losses kept in TierFightStatistics.
        /// </summary>
        public int PlayerTotalFight
        {
            get => _sharedLogicCore.State.PlayerTotalFight;
        }

        public int TotalFight
        {
            get => _sharedLogicCore.State.TierFightStatistics.TotalFight;
        }

        public int WinFight
        {
            get => _sharedLogicCore.State.TierFightStatistics.WinFight;
        }

        public int LoseFight
        {
            get => _sharedLogicCore.State.TierFightStatistics.LoseFight;
        }

        public int TryBossWin
        {
            get => _sharedLogicCore.State.TierFightStatistics.TryBossWin;
        }

        public long DateRegistration
        {
            get => _sharedLogicCore.State.RegistrationDate;
        }

        public string FavoriteStyleGroup
        {
            get
            {
                // Fallback style group when no battle has been recorded yet.
                if (_sharedLogicCore.State.PlayerStatistics.Styles.Count == 0)
                {
                    return "classic";
                }
                return GetNameStructWithMaxCount(_sharedLogicCore.State.PlayerStatistics.Styles);
            }
        }

        public string FavoriteWeapon
        {
            get
            {
                // Fallback weapon id when no battle has been recorded yet.
                if (_sharedLogicCore.State.PlayerStatistics.Weapons.Count == 0)
                {
                    return "foil_05";
                }
                return GetNameStructWithMaxCount(_sharedLogicCore.State.PlayerStatistics.Weapons);
            }
        }

        public PlayerStatisticsModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
            if (_sharedLogicCore.State.PlayerStatistics == null)
            {
                _sharedLogicCore.State.PlayerStatistics = new S.PlayerStatistics();
            }
            if (_sharedLogicCore.State.TierFightStatistics == null)
            {
                _sharedLogicCore.State.TierFightStatistics = new S.OnTierFightStatistics();
            }
        }

        public void ExperienceAdded(int experience)
        {
            _sharedLogicCore.State.PlayerStatistics.TotalExperience += experience;          
        }

        public void MoneyAdded(int money)
        {
            _sharedLogicCore.State.PlayerStatistics.TotalMoney += money;
        }

        public void FightAdded()
        {
            _sharedLogicCore.State.PlayerTotalFight++;
        }

        public void BattleFinished(string weapon, string styleGroup)
        {
            // Each name keeps a single entry: the first battle with a style adds it with Count 1
            // and later battles increment it, so two battles with the same style give Count 2.
            // Weapons below follow the same rule.
            var indexStyle = _sharedLogicCore.State.PlayerStatistics.Styles.FindIndex(x => x.Name == styleGroup);
            if (indexStyle < 0)
            {
                _sharedLogicCore.State.PlayerStatistics.Styles.Add(new S.NameCountStruct
                    {
                        Count = 1,
                        Name = styleGroup
                    });
            }
            else
            {
                _sharedLogicCore.State.PlayerStatistics.Styles[indexStyle].Count++;
            }

            var indexWeapon = _sharedLogicCore.State.PlayerStatistics.Weapons.FindIndex(x => x.Name == weapon);
            if (indexWeapon < 0)
            {
                _sharedLogicCore.State.PlayerStatistics.Weapons.Add(new S.NameCountStruct
                {
                    Count = 1,
                    Name = weapon
                });
            }
            else
            {
                _sharedLogicCore.State.PlayerStatistics.Weapons[indexWeapon].Count++;
            }
        }

        /// <summary>
        /// Returns the name with the highest count; the strict greater-than keeps the earliest
        /// entry on a tie, so counts 3, 5, 5 return the second name. The list must not be empty,
        /// and both callers check that first.
        /// </summary>
        private string GetNameStructWithMaxCount(List<S.NameCountStruct> structs)
        {
            int maxCount = -1;
            int maxIndex = 0;
            for (int i = 0; i < structs.Count; i++)
            {
                var nameCountStruct = structs[i];
                if (maxCount < 0 || nameCountStruct.Count > maxCount)
                {
                    maxCount = nameCountStruct.Count;
                    maxIndex = i;
                }
            }
            return structs[maxIndex].Name;
        }

        /// <summary>
        /// A draw changes no counter, not even TotalFight. A win or loss adds to its own counter
        /// and to TotalFight, and any other enum value adds to TotalFight only.
        /// </summary>
        public void CampaingFight(S.EloRatingGameResult result)
        {
            S.OnTierFightStatistics statistics = _sharedLogicCore.State.TierFightStatistics;
            switch (result)
            {
                case S.EloRatingGameResult.Win:
                    statistics.WinFight += 1;
                    break;
                case S.EloRatingGameResult.Loss:
                    statistics.LoseFight += 1;
                    break;
                case S.EloRatingGameResult.Draw:
                    return;
            }
            statistics.TotalFight += 1;
        }        

        /// <summary>
        /// Zeroes all four counters of the object passed in, which may be the state's own
        /// TierFightStatistics or any other instance.
        /// </summary>
        public void CleanStatFight(S.OnTierFightStatistics stat)
        {
            stat.TotalFight = 0;
            stat.WinFight = 0;
            stat.LoseFight = 0;
            stat.TryBossWin = 0;
        }       

        /// <summary>
        /// Counts attempts at the tier boss; CleanStatFight resets it together with the other tier
        /// counters.
        /// </summary>
        public void AddTryBossWin()
        {
            _sharedLogicCore.State.TierFightStatistics.TryBossWin += 1;
        }
    }
}
