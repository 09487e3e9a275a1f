/*
 * Tracks progress on the player's quests stored in shared state, and completes, replaces or
 * removes them as progress arrives. Events from other modules, subscribed in the constructor, and
 * internal calls from command handlers all lead into IncrementCompletedCounter or
 * AddCompletedCounter. Those raise the stored Completed count of each matching QuestState, fire
 * OnQuestCompletedIncrement, then call CheckCompletion. CheckCompletion ignores quests still
 * inside a four-hour cooldown measured from their Timestamp, and otherwise calls CompleteQuest
 * once Completed reaches the def's Amount. CompleteQuest swaps Battle quests for a random new one,
 * drops Daily ones, and pays revenue and fires OnQuestCompleted at most once per state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class QuestModule
    {
        private SharedLogicCore _sharedLogicCore;
        /// <summary>
        /// Level id that ProcessResults compares with the command's CurrentLevel for the
        /// WinWithFriend and NoDefActionUsed quest types.
        /// </summary>
        private const string FacebookPvpFriendLevel = "facebook_pvp_friend";
        private TutorialModule _tutorialModule;

        /// <summary>
        /// Four hours, built fresh on each read. It serves both as the cooldown window in
        /// IsQuestInCooldown and as the offset inside AchievementDefaultTimestamp.
        /// </summary>
        private TimeSpan QuestCooldown
        {
            get { return new TimeSpan(0, 4, 0, 0); }
        }

        /// <summary>
        /// Each event starts as an empty lambda, so the module can invoke it with no null check.
        /// These are public fields, so assigning to one replaces every earlier handler, while +=
        /// adds one.
        /// </summary>
        public Action<string> OnNewQuest = questId => { };
        public Action<string, int> OnQuestCompletedIncrement = (questId, count) => { };
        public Action OnListChanged = () => { };
        public Action<QuestDef> OnQuestCompleted = questDef => { };
        public Action<string> OnLockerUnlocked = lockerId => { };
        public Action<string> OnPropertyOwned = propertyId => { };

        /// <summary>
        /// Hooks this module's private handlers onto the other modules' events. Only the core and
        /// the tutorial module are kept for later use; the tutorial module is needed for
        /// IsAllActionLearned.
        /// </summary>
        public QuestModule(
            SharedLogicCore sharedLogicCore,
            StyleModule styleModule,
            PvpModule pvpModule,
            ClubModule clubModule,
            PropertyModule propertyModule,
            LockerModule lockerModule, 
            TutorialModule tutorialModule, 
            WinStatisticsModule winStatisticsModule, 
            CampaignModule campaignModule)
        {
            _sharedLogicCore = sharedLogicCore;
            styleModule.OnStyleReachMaxLevel += OnStyleReachMaxLevel;
            pvpModule.OnCompleteTournament += OnCompleteTournament;
            clubModule.OnMissionCompleted += OnMissionCompleted;
            propertyModule.OnBuyProperty += OnBuyProperty;
            propertyModule.OnGotProperty += OnGotProperty;
            lockerModule.OnLockerUnlocked += OnEventLockerUnlocked;
            _tutorialModule = tutorialModule;
            _tutorialModule.OnActionLearned += OnActionLearned;
            winStatisticsModule.OnWinWithNewStyle += OnWinWithNewStyle;
            campaignModule.NewCityUnlocked += OnNewCityUnlocked;
            campaignModule.OnEventCompleted += EventCompleted;
        }

        /// <summary>
        /// Tick 0 plus the cooldown, which is 04:00 on the first day of year 1. It is the time
        /// passed for events that carry no time of their own. For a state whose Timestamp is 0, the
        /// cooldown ends at exactly 04:00, and 04:00 &lt; 04:00 is false, so the quest can
        /// complete. For a state with any later Timestamp, this time falls inside the cooldown, so
        /// the count grows but the quest does not complete.
        /// </summary>
        private DateTime AchievementDefaultTimestamp
        {
            get
            {
                return new DateTime(0) + QuestCooldown;
            }
        }

        private void OnWinWithNewStyle()
        {
            IncrementCompletedCounter(QuestType.WinWithNewStyle, AchievementDefaultTimestamp);
        }

        private void OnActionLearned(TutorialActionFlags tutorialActionFlags)
        {
            // The predicate runs once for each quest. It matches LearnAllActions quests only after
            // the tutorial module reports that every action is learned, so every learned action
            // from then on adds one more.
            IncrementCompletedCounter(def =>def.QuestType==QuestType.LearnAllActions && _tutorialModule.IsAllActionLearned ,
                AchievementDefaultTimestamp);
        }

        private void OnEventLockerUnlocked(string lockerId)
        {
            // Matches WinAllWeaponsInId quests when at least one weapon def with this locker id
            // has its property already owned, read through the context's PropertyModule.
            IncrementCompletedCounter(
                def =>
                    def.QuestType == QuestType.WinAllWeaponsInId &&
                    _sharedLogicCore.Defs.WeaponDefs.Any(
                        x => x.LockerId == lockerId && _sharedLogicCore.Context.PropertyModule.IsPropertyOwned(x.PropertyId)),
                AchievementDefaultTimestamp);
        }

        private void OnGotProperty(string propertyId)
        {
            // Two separate passes over the quest list. A quest has a single QuestType, so it can
            // advance in at most one of them for a given property.
            IncrementCompletedCounter(
                def =>
                    def.QuestType == QuestType.WinAllWeaponsInId &&
                    _sharedLogicCore.Defs.WeaponDefs.Any(
                        x => x.PropertyId == propertyId), AchievementDefaultTimestamp);
            IncrementCompletedCounter(
                def =>
                    def.QuestType == QuestType.WinAllBannersInId
                    && _sharedLogicCore.Defs.Banners.Any(
                        x => x.PropertyId == propertyId),
                AchievementDefaultTimestamp);
        }


        private void OnBuyProperty(string propertyId, bool paidWithReal)
        {
            // Advances WinAllCustomizationsInId quests when the bought property belongs to any
            // customization color def.
            IncrementCompletedCounter(def => def.QuestType == QuestType.WinAllCustomizationsInId &&
                                             _sharedLogicCore.Defs.CustomizationColors.Any(
                                                 x => x.PropertyId == propertyId),
                AchievementDefaultTimestamp);
        }

        private void OnMissionCompleted(string missionId)
        {
            IncrementCompletedCounter(QuestType.WinClanCoop, AchievementDefaultTimestamp);

        }

        private void OnCompleteTournament(DateTime dateTime)
        {
            IncrementCompletedCounter(QuestType.CompleteTournaments, dateTime);
        }

        /// <summary>
        /// Adds one to fast-attack quests; CheckSuperFastAttack below adds a whole batch instead.
        /// </summary>
        internal void OnSuperFastAttack(DateTime time)
        {
            IncrementCompletedCounter(QuestType.DefeatOpponentWithFastAttacks, time);
        }

        internal void CheckSuperFastAttack(int counterSuperFastAttack, DateTime time)
        {
            AddCompletedCounter(QuestType.DefeatOpponentWithFastAttacks, counterSuperFastAttack, time);
        }

        private void OnStyleReachMaxLevel()
        {
            IncrementCompletedCounter(QuestType.StyleReachMaxLevel, AchievementDefaultTimestamp);
        }

        internal void OnChangeCustomization(DateTime time)
        {
            // Only the first customization part state is examined. With no parts at all, nothing
            // advances.
            CustomizationPartState state =
                _sharedLogicCore.State.Customization.FirstOrDefault();
            if (state == null)
            {
                return;

            }
            // First throws InvalidOperationException if no customization def has this Id.
            CustomizationDef def =
                _sharedLogicCore.Defs.CustomizationDefs.First(x => x.Id == state.Id);
            int sameCount = _sharedLogicCore.Context.CustomizationModule.SameGroupCustomization;
            // Progress happens only when SameGroupCustomization is exactly 3; any other value
            // leaves every quest untouched.
            if (sameCount == 3)
            {
                // Works on a copy, because completing a quest can replace or remove entries in the
                // live list.
                List<QuestState> questStates = _sharedLogicCore.State.QuestState.ToList();
                for (var i = 0; i < questStates.Count; i++)
                {
                    QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questStates[i].Id];
                    if (questDef.QuestType == QuestType.WearEverythingPack)
                    {
                        IncrementCompletedCounter(questStates[i], questDef, time);
                    } else if (questDef.QuestType == QuestType.FullLolHeroesPack)
                    {
                        if (def.GroupId == 23 || def.GroupId == 22)
                        {
                            IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                    }
                }
            }
        }

        private void EventCompleted(DateTime time)
        {
            // This is the same live list that ForeachQuest walks, so index i given to the callback
            // points at the matching state here.
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;
            ForeachQuest((questDef, i) =>
            {
                if (questDef.QuestType == QuestType.CompleteEvent)
                {
                    IncrementCompletedCounter(
                        questStates[i], questDef, time);
                }
            });
        }

        private void OnNewCityUnlocked(CampaignTier newTier, DateTime time)
        {
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;
            ForeachQuest((questDef, i) =>
            {
                if (questDef.QuestType == QuestType.UnlockCity)
                {
                    IncrementCompletedCounter(
                        questStates[i], questDef, time);
                }
            });
        }

        /// <summary>
        /// Walks backwards, so when a completed Daily quest is removed at index i, the indices
        /// still to be visited (all below i) do not shift. Example: with three states, removing the
        /// one at index 2 leaves indices 1 and 0 valid. A replaced Battle quest is put back at the
        /// same index.
        /// </summary>
        private void ForeachQuest(Action<QuestDef, int> action)
        {
            List<QuestState> questStates = _sharedLogicCore.State.QuestState;
            for (var i = questStates.Count - 1; i >= 0; i--)
            {
                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questStates[i].Id];
                action(questDef, i);
            }
        }

        /// <summary>
        /// Stores the action as LastUsedAction, which ProcessResults later reads for WinWithAction
        /// quests. First throws if no action def has this type.
        /// </summary>
        internal void RegisterBattleAction(string levelId, BattleActionType action, bool isFirst, DateTime time)
        {
            _sharedLogicCore.State.QuestLogicData.LastUsedAction = action;
            BattleActionFamily battleActionFamily = _sharedLogicCore.Defs.ActionDefs.First(x => x.Type == action).Family;
            List<QuestState> questStates = _sharedLogicCore.State.QuestState.ToList();
            for (int i = 0; i < questStates.Count; i++)
            {
                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questStates[i].Id];
                // Battle-class quests advance only on levels in the Pvp section; quests of other
                // classes advance on any level.
                if (questDef.QuestClass == QuestClass.Battle && !IsPVPLevel(levelId))
                {
                    continue;
                }
                if (questDef.QuestType == QuestType.UseAction && questDef.BattleActionFamily == battleActionFamily)
                {
                    IncrementCompletedCounter(questStates[i], questDef, time);
                }
                else if (questDef.QuestType == QuestType.FirstUseAction && isFirst)
                {
                    IncrementCompletedCounter(questStates[i], questDef, time);
                }
            }
        }

        /// <summary>
        /// First throws InvalidOperationException for a level id that has no def.
        /// </summary>
        private bool IsPVPLevel(string levelId)
        {
            CampaignLevelDef levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == levelId);
            return levelDef.CampaignSection == CampaignSection.Pvp;
        }

        /// <summary>
        /// Applies a finished match result to every quest that is out of cooldown. Quests still in
        /// cooldown are skipped before their def is read, so they gain no progress from matches.
        /// </summary>
        internal void ProcessResults(CommandPvpProcessResults cmd, DateTime time)
        {
            // IncrementCompletedCounter always returns true, so the flag turns true as soon as any
            // quest advances. OnListChanged then fires once, after the loop, rather than once per
            // quest.
            bool wasIncrementCompletedCount = false;
            List<QuestState> questStates = _sharedLogicCore.State.QuestState.ToList();
            for (int i = 0; i < questStates.Count; i++)
            {
                if (IsQuestInCooldown(time, questStates[i]))
                {
                    continue;
                }

                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questStates[i].Id];
                if (questDef.QuestClass == QuestClass.Battle && !IsPVPLevel(cmd.CurrentLevel))
                {
                    continue;
                }
                switch (questDef.QuestType)
                {
                    case QuestType.Win:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {

                            wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                        break;
                    case QuestType.PlayWithFriend:
                        break;
                    case QuestType.WinWithFriend:
                        if (cmd.CurrentLevel == FacebookPvpFriendLevel)
                        {
                            wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                        break;
                    case QuestType.NoDefActionUsed:
                        if (cmd.Result == EloRatingGameResult.Win && cmd.CurrentLevel == FacebookPvpFriendLevel)
                        {
                            wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                        break;
                    case QuestType.NoDef:
                        if (!cmd.DefendActionUsed && cmd.Result == EloRatingGameResult.Win)
                        {
                            wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                        break;
                    case QuestType.SuperFastAttackStart:
                        break;
                    case QuestType.NoHits:
                        if (cmd.OpponentHits == 0 && cmd.OpponentPoints == 0 && cmd.Result == EloRatingGameResult.Win)
                        {
                            wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                        break;
                    case QuestType.WinWithAction:
                        // When no action has been recorded, continue moves straight to the next
                        // quest.
                        if (_sharedLogicCore.State.QuestLogicData.LastUsedAction == BattleActionType.Default)
                        {
                            continue;
                        }
                        // First throws if LastUsedAction has no action def.
                        BattleActionDef lastBattleActionDef = _sharedLogicCore.Defs.ActionDefs.First(x => x.Type == _sharedLogicCore.State.QuestLogicData.LastUsedAction);
                        if (questDef.BattleActionFamily == lastBattleActionDef.Family && cmd.Result == EloRatingGameResult.Win)
                        {
                            wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                        break;
                    // Streak counter: a win adds one and any other result resets it to 0. Because
                    // of the |=, a loss that cleared a nonzero streak also makes the list-changed
                    // event fire.
                    case QuestType.WinNTimesInRow:
                        wasIncrementCompletedCount |= cmd.Result == EloRatingGameResult.Win
                            ? IncrementCompletedCounter(questStates[i], questDef, time)
                            : ResetCompletedCounter(questStates[i]);
                        break;
                    case QuestType.TutorialWin:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            CampaignLevelDef levelDef =
                                _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.Tier == CampaignTier.Tutorial && levelDef.EventType == CampaignEventType.Tutorial)
                            {
                                wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                            }
                        }
                        break;
                    case QuestType.StyleWin:
                        if (cmd.Result == EloRatingGameResult.Win && _sharedLogicCore.Context.StyleModule.CurrentStyleGroup == questDef.StyleGroup)
                        {
                            wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                        }
                        break;
                    case QuestType.Survival:
                        break;
                    case QuestType.Arena:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            CampaignLevelDef levelDef =
                                _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.CampaignSection == CampaignSection.Arcade)
                            {
                                wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                            }
                        }
                        break;
                    case QuestType.Elite:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            CampaignLevelDef levelDef =
                                _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.Stage == 3)
                            {
                                wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                            }
                        }
                        break;
                    case QuestType.PvP:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            CampaignLevelDef levelDef =
                                _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
                            if (levelDef.CampaignSection == CampaignSection.Pvp)
                            {
                                wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                            }
                        }
                        break;
                    case QuestType.WinNoLessHp:
                        if (cmd.Result == EloRatingGameResult.Win)
                        {
                            if (cmd.PlayerHits >= 15)
                            {
                                wasIncrementCompletedCount = IncrementCompletedCounter(questStates[i], questDef, time);
                            }
                        }
                        break;
                    // These and the other cases that only break make no progress here. UseAction,
                    // BlockActionCount, WearEverythingPack, StyleReachMaxLevel and
                    // DefeatOpponentWithFastAttacks advance through RegisterBattleAction,
                    // RegisterBlock, OnChangeCustomization, the style event and the fast-attack
                    // methods.
                    case QuestType.UseAction:
                        break;
                    case QuestType.BlockActionCount:
                        break;
                    case QuestType.WearEverythingPack:
                        break;
                    case QuestType.StyleReachMaxLevel:
                        break;
                    case QuestType.DefeatOpponentWithFastAttacks:
                        break;
                }
            }
            // Stored for every result, after all quests have been processed.
            _sharedLogicCore.State.QuestLogicData.LastGameResult = cmd.Result;
            if (wasIncrementCompletedCount)
            {
                OnListChanged();
            }
        }

        private void AddCompletedCounter(QuestType questType, int counter, DateTime timeStamp)
        {
            AddCompletedCounter((def => def.QuestType == questType), counter, timeStamp);
        }

        /// <summary>
        /// Iterates over a snapshot, because completing a quest can change the live list during the
        /// loop.
        /// </summary>
        private void AddCompletedCounter(Func<QuestDef, bool> questChecker, int counter, DateTime time)
        {
            foreach (QuestState questState in _sharedLogicCore.State.QuestState.ToList())
            {

                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questState.Id];
                if (questChecker(questDef))
                {
                    AddCompletedCounter(questState, questDef, counter, time);
                }
            }
        }

        /// <summary>
        /// Adds the batch to the stored count, reports the new total rather than the delta, then
        /// checks completion. Example: with Completed 3, a batch of 4 reports 7.
        /// </summary>
        private void AddCompletedCounter(QuestState state, QuestDef def, int counter, DateTime time)
        {
            state.Completed += counter;
            OnQuestCompletedIncrement(state.Id, state.Completed);
            CheckCompletion(time, state, def);
        }

        /// <summary>
        /// Returns whether the count actually changed, and raises no increment event. Resetting a
        /// counter that is already 0 returns false.
        /// </summary>
        private bool ResetCompletedCounter(QuestState questState)
        {
            var result = questState.Completed != 0;
            questState.Completed = 0;
            return result;
        }

        private void IncrementCompletedCounter(QuestType questType, DateTime time)
        {
            IncrementCompletedCounter((def => def.QuestType == questType), time);
        }

        /// <summary>
        /// Uses a snapshot for the same reason as AddCompletedCounter: completion can replace or
        /// remove states while the loop runs.
        /// </summary>
        private void IncrementCompletedCounter(Func<QuestDef, bool> questChecker, DateTime time)
        {
            foreach (QuestState questState in _sharedLogicCore.State.QuestState.ToList())
            {

                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questState.Id];
                if (questChecker(questDef))
                {
                    IncrementCompletedCounter(questState, questDef, time);
                }
            }
        }

        /// <summary>
        /// Always returns true; the bool lets ProcessResults assign its result straight into its
        /// changed flag.
        /// </summary>
        private bool IncrementCompletedCounter(QuestState state, QuestDef def, DateTime time)
        {
            state.Completed++;
            OnQuestCompletedIncrement(state.Id, state.Completed);
            CheckCompletion(time, state, def);
            return true;
        }

        /// <summary>
        /// During cooldown the count keeps growing but completion waits. A quest whose count has
        /// passed Amount completes at the first progress event after the cooldown ends.
        /// </summary>
        private void CheckCompletion(DateTime time, QuestState questState, QuestDef questDef)
        {
            if (IsQuestInCooldown(time, questState))
            {
                return;
            }

            if (questState.Completed >= questDef.Amount)
            {
                CompleteQuest(questDef.Id, time);
            }
        }

        /// <summary>
        /// Timestamp holds ticks. Example: a quest issued at 10:00 is in cooldown until 14:00, so a
        /// time of 13:59 returns true and a time of 14:00 returns false.
        /// </summary>
        private bool IsQuestInCooldown(DateTime time, QuestState quest)
        {
            DateTime completeTime = new DateTime(quest.Timestamp) + QuestCooldown;
            return time < completeTime;
        }

        /// <summary>
        /// Changes the count with no increment event and no completion check. GetQuestState throws
        /// for an unknown id.
        /// </summary>
        internal void IncreaseCompletedNumber(string questId, int delta)
        {
            QuestState questState = GetQuestState(questId);
            questState.Completed += delta;
        }

        /// <summary>
        /// Throws when the count is below Amount, so callers must check progress first. The local
        /// questState reference stays usable even after the state is taken out of the list below.
        /// </summary>
        internal void CompleteQuest(string questId, DateTime time)
        {
            QuestState questState = GetQuestState(questId);
            QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questState.Id];
            if (questState.Completed < questDef.Amount)
            {
                throw new Exception("Can't complete quest with id = " + questId + " questState.Completed: " +
                                    questState.Completed + " questDef.Amount: " + questDef.Amount);
            }
            // A Battle quest is replaced at its list position, then every QuestComplete quest is
            // counted. That count can itself complete further quests.
            if (questDef.QuestClass == QuestClass.Battle)
            {
                ReplaceQuestOnNewRandom(questId, time);
                IncrementCompletedCounter(QuestType.QuestComplete, time);
            }
            else if (questDef.QuestClass == QuestClass.Daily)
            {
                // Daily quests leave the list. Achievement quests stay in place, so repeated
                // completion is held back only by CompleteRegistred.
                RemoveQuest(questId);
            }
            // Guards against paying revenue or raising OnQuestCompleted twice for the same state.
            if (!questState.CompleteRegistred)
            {
                questState.CompleteRegistred = true;
                if (questDef.AutoRevenue)
                {
                    GiveRevenue(questDef, time);
                }

                OnQuestCompleted(questDef);
            }
            
        }

        /// <summary>
        /// Manual claim of a quest's revenue. RevenueUsed makes any repeat call a no-op. First
        /// throws if the id has no quest def.
        /// </summary>
        internal void GetQuestRevenue(string questId, DateTime dateTime)
        {
            QuestState questState = GetQuestState(questId);
            if (questState.RevenueUsed)
                return;
            questState.RevenueUsed = true;
            QuestDef questDef = _sharedLogicCore.Defs.Quests.First(x => x.Id == questState.Id);
            GiveRevenue(questDef, dateTime);

            // If one of the quest's revenue rows names a QuestId, the progress beyond Amount moves
            // to that follow-up quest and the claimed quest is removed. Example: Completed 12 with
            // Amount 10 gives the follow-up a count of 2, which is then checked for completion.
            IEnumerable<RevenueDef> revenueCandidates = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == questDef.RevenueId);
            RevenueDef questRevenue = revenueCandidates.FirstOrDefault(x => !string.IsNullOrEmpty(x.QuestId));
            if (questRevenue != null)
            {
                QuestState state = _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questRevenue.QuestId);
                if (state != null)
                {
                    state.Completed = questState.Completed - questDef.Amount;
                    OnQuestCompletedIncrement(state.Id, state.Completed);
                    CheckCompletion(dateTime, state, _sharedLogicCore.Defs.QuestsById[state.Id]);
                }
                // Runs even when the follow-up quest has no state in the list.
                RemoveQuest(questId);
            }
        }

        /// <summary>
        /// FirstOrDefault yields null for an unknown id, and List.Remove(null) then just returns
        /// false, so nothing happens.
        /// </summary>
        private void RemoveQuest(string questId)
        {
            QuestState questState = _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questId);
            _sharedLogicCore.State.QuestState.Remove(questState);
        }

        /// <summary>
        /// Candidate defs are the quest defs for which the All predicate holds against every
        /// current state. One candidate is chosen by RandomInt over the candidate count.
        /// </summary>
        internal void ReplaceQuestOnNewRandom(string questId, DateTime time)
        {
            QuestDef[] quests = _sharedLogicCore.Defs.Quests.Where(
                x => _sharedLogicCore.State.QuestState.All(q => q.Id != x.Id && x.QuestClass == QuestClass.Battle))
                .ToArray();
            QuestState questState = _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questId);
            // The new quest goes in at the removed quest's index, so the list order holds and
            // index-based loops in callers stay aligned. IndexOf returns -1 for an unknown id, and
            // RemoveAt then throws ArgumentOutOfRangeException.
            int index = _sharedLogicCore.State.QuestState.IndexOf(questState);
            _sharedLogicCore.State.QuestState.RemoveAt(index);
            int randomIndex = _sharedLogicCore.Context.Random.RandomInt(quests.Length);
            QuestDef questDef = quests[randomIndex];
            // Setting Timestamp to the current time starts the cooldown, so the new quest cannot
            // complete for four hours.
            _sharedLogicCore.State.QuestState.Insert(index, new QuestState
            {
                Id = questDef.Id,
                Timestamp = time.Ticks,
                Completed = 0
            });
            OnNewQuest(questDef.Id);
            OnListChanged();
        }

        /// <summary>
        /// Throws when no revenue row matches the quest's RevenueId, otherwise grants every
        /// matching row in order.
        /// </summary>
        private void GiveRevenue(QuestDef questDef, DateTime dateTime)
        {
            RevenueDef[] revenues = _sharedLogicCore.Defs.Revenues.Where(x => x.Id == questDef.RevenueId).ToArray();
            if (revenues.Length == 0)
            {
                throw new Exception("Can't find revenue with id " + questDef.RevenueId + 
                    " specified in quest def with id " + questDef.Id);
            }
            for (int i = 0; i < revenues.Length; i++)
            {
                GiveRevenue(revenues[i], dateTime);
            }
            if (questDef.QuestClass == QuestClass.Battle)
            {
                // Battle quests also add tournament rating when the perk gives a coefficient. The
                // cast to int truncates it, so 2.7 adds 2.
                float? pvpRevenue = _sharedLogicCore.Context.PerkModule.GetPercCoeff(PerkType.IncPvpTournamentPointsOnquestRevenue);
                if (pvpRevenue.HasValue)
                {
                    _sharedLogicCore.Context.PvpModule.AddTournamentRating((int)pvpRevenue.Value, dateTime);
                }
            }
        }

        /// <summary>
        /// Passes callbacks that fire OnPropertyOwned and OnLockerUnlocked with the revenue's own
        /// ids; the third callback does nothing.
        /// </summary>
        internal void GiveRevenue(RevenueDef revenue, DateTime dateTime)
        {
            RevenueUtils.GiveRevenue(_sharedLogicCore, revenue, dateTime,
                def => OnPropertyOwned(revenue.PropertyId),
                def => OnLockerUnlocked(revenue.LockerId),
                def =>
                {
                });
        }

        internal void DebugRerollQuests(DateTime timestamp)
        {
            // Copies the list so that the replacements made inside the loop do not disturb the
            // iteration.
            var questStates = new List<QuestState>(_sharedLogicCore.State.QuestState);
            for (var i = 0; i < questStates.Count; i++)
            {
                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questStates[i].Id];
                if (questDef.QuestClass == QuestClass.Battle)
                    ReplaceQuestOnNewRandom(questStates[i].Id, timestamp);

            }
            // Moves each Battle state's Timestamp back by the cooldown, so the rerolled quests are
            // out of cooldown at once. Example: a reroll at 12:00 stores 08:00, the cooldown ends
            // at 12:00, and a time of 12:00 is not earlier, so the quest can complete.
            for (int i = 0; i < _sharedLogicCore.State.QuestState.Count; i++)
            {
                QuestState questState = _sharedLogicCore.State.QuestState[i];
                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questStates[i].Id];
                if (questDef.QuestClass == QuestClass.Battle)
                    questState.Timestamp = (new DateTime(questState.Timestamp) - QuestCooldown).Ticks;
            }
        }

        /// <summary>
        /// Throws instead of returning null, so every caller may dereference the result.
        /// </summary>
        private QuestState GetQuestState(string questId)
        {
            QuestState questState = _sharedLogicCore.State.QuestState.FirstOrDefault(x => x.Id == questId);
            if (questState == null)
            {
                throw new Exception("Can't find quest with id = " + questId);
            }
            return questState;
        }

        /// <summary>
        /// Sets the count to the reported total instead of adding to it, so each call overwrites
        /// the previous value. No increment event is raised, and only the completion check runs.
        /// </summary>
        internal void RegisterBlock(string levelId, int countOfBlocks, DateTime time)
        {
            List<QuestState> questStates = _sharedLogicCore.State.QuestState.ToList();
            for (int i = 0; i < questStates.Count; i++)
            {
                QuestDef questDef = _sharedLogicCore.Defs.QuestsById[questStates[i].Id];
                if (questDef.QuestClass == QuestClass.Battle && !IsPVPLevel(levelId))
                {
                    continue;
                }
                if (questDef.QuestType == QuestType.BlockActionCount || questDef.QuestType == QuestType.BlockActionCountInEliteLevel)
                {
                    questStates[i].Completed = countOfBlocks;
                    CheckCompletion(time, questStates[i], questDef);
                }
            }
        }

        /// <summary>
        /// Builds a new list on each read, but its entries are the live state objects, so changes
        /// made through them reach the stored state.
        /// </summary>
        public List<QuestState> AchievementStates
        {
            get
            {
                List<QuestState> questStates = _sharedLogicCore.State.QuestState;
                return questStates.Where(state => _sharedLogicCore.Defs.QuestsById[state.Id].QuestClass == QuestClass.Achievement).ToList();
            }
        }

        internal void OnInviteFriendToClub(DateTime dateTime)
        {
            IncrementCompletedCounter(QuestType.JoinClub, dateTime);
        }

        /// <summary>
        /// Adds one to every FriendJoinClub quest whose Amount is at most friendCount. Example:
        /// with Amount 5 and 5 friends, a count of 4 rises to 5 and the quest completes if it is
        /// out of cooldown. With 4 friends it does not advance.
        /// </summary>
        internal void CheckClubFriendsCount(int friendCount, DateTime dateTime)
        {
            IncrementCompletedCounter(def => 
                def.QuestType == QuestType.FriendJoinClub && 
                def.Amount <= friendCount, dateTime);
        }

        /// <summary>
        /// Adds a whole batch of focus uses at once, while OnCompleteQuestUseFocus adds a single
        /// one.
        /// </summary>
        internal void CheckQuestUseFocus(int countOfUseFocus, DateTime commandTimeStamp)
        {
            AddCompletedCounter(QuestType.CompleteFocusAttack, countOfUseFocus, commandTimeStamp);
        }

        internal void OnCompleteQuestUseFocus(DateTime commandTimestamp)
        {
            IncrementCompletedCounter(QuestType.CompleteFocusAttack, commandTimestamp);
        }

        internal void RegisterQuestNonStopAttack(DateTime commandTimestamp)
        {
            IncrementCompletedCounter(QuestType.NonStopAttack, commandTimestamp);
        }

    }
}
