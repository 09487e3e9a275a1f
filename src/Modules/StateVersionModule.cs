/*
 * Brings a loaded SportsmanState up to CURRENT_SAVE_VERSION by repeatedly dispatching on its
 * Version to a nested converter that edits the same state object in place. ProcessState loops,
 * ConvertState picks the converter, and each converter's Convert runs its steps and then raises
 * Version, which is what ends the loop. The steps read definition tables from the shared core's
 * Defs and rewrite quests, lockers, owned property, currency and campaign progress. Saves at
 * version 4 or 5 share one converter that jumps straight to 6, so version 5 is never produced
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class StateVersionModule
    {
        private readonly SharedLogicCore _sharedLogic;
        /// <summary>
        /// The version every converter chain ends at; ConvertorV4_V6 sets exactly this value, so
        /// the two must move together.
        /// </summary>
        internal const int CURRENT_SAVE_VERSION = 6;

        internal StateVersionModule(SharedLogicCore sharedLogic)
        {
            _sharedLogic = sharedLogic;
        }

        /// <summary>
        /// Works on the core's State, which is the same object the converters receive, so every
        /// step lands on the live save. A state at version 2, for example, passes through V2_V3,
        /// V3_V4 and V4_V6 in three iterations, and a state already at 6 or above is left
        /// untouched.
        /// </summary>
        internal void ProcessState(DateTime currentTime)
        {
            _sharedLogic.Log("ProcessState");
            var state = _sharedLogic.State;

            while (state.Version < CURRENT_SAVE_VERSION)
            {
                ConvertState(state, currentTime);
            }
        }

        /// <summary>
        /// Runs at most one converter per call, chosen by the current Version; the loop in
        /// ProcessState calls again until the target is reached.
        /// </summary>
        private void ConvertState(SportsmanState state, DateTime currentTime)
        {
            switch (state.Version)
            {
                case 0:
                    new ConvertorV0_V1(_sharedLogic, state).Convert(currentTime);
                    break;
                case 1:
                    new ConvertorV1_V2(_sharedLogic, state).Convert(currentTime);
                    break;
                case 2:
                    new ConvertorV2_V3(_sharedLogic, state).Convert(currentTime);
                    break;
                case 3:
                    new ConvertorV3_V4(_sharedLogic, state).Convert(currentTime);
                    break;
                case 4:
                // Both 4 and 5 use the same converter, which writes Version 6 directly.
                case 5:
                    new ConvertorV4_V6(_sharedLogic, state).Convert(currentTime);
                    break;
            }
        }

        class ConvertorV0_V1
        {
            private readonly SportsmanState _state;
            private readonly SharedLogicCore _sharedLogicCore;

            public ConvertorV0_V1(SharedLogicCore sharedLogic, SportsmanState state)
            {
                _state = state;
                _sharedLogicCore = sharedLogic;
            }

            /// <summary>
            /// Step order matters: ConvertProperties renames ids before GiveAchievements counts
            /// them, and ProcessQuests adds missing default quests before GiveAchievements looks
            /// quests up with First, which throws when an id is absent. Version is written only
            /// after every step has finished, so an exception leaves the save at version 0.
            /// </summary>
            public void Convert(DateTime currentTime)
            {
                ResetToDefaultCustomization();
                ConvertProperties();
                ConvertLockers();
                ProcessQuests();
                GiveRevenueForBosses();
                GiveCompensationForBanners();
                ResetClubMissions();
                ConvertLevels();
                SetIntroPassed();
                ProcessPvP(currentTime);
                GiveAchievements();

                _state.Version = 1;
            }

            /// <summary>
            /// The last classic entry found decides exp, and with none it stays 0. Below 300 gives
            /// classic_1, 300 to 599 gives classic_2, and 600 or more gives classic_3, so exp 450
            /// selects classic_2.
            /// </summary>
            void ResetToDefaultCustomization()
            {
                _state.EquippedWeapon = "foil_05";
                
                var exp = 0;
                //default step
                foreach (var sgs in _state.StyleGroupState)
                {
                    if (sgs.StyleGroupId == "classic")
                        exp = sgs.Exp;
                }

                if (exp < 300)
                    _state.CurrentActionsSetId = "classic_1";
                else if (exp < 600)
                    _state.CurrentActionsSetId = "classic_2";
                else
                    _state.CurrentActionsSetId = "classic_3";

                // Clearing first leaves exactly the three default parts added below.
                _state.Customization.Clear();
                _state.Banner = "fie";

                AddCustomization("RussianFlagHelmet", CustomizationPart.Head, null);
                AddCustomization("RussianFlagJacket", CustomizationPart.Body, null);
                AddCustomization("RussianFlagLegs", CustomizationPart.Legs, null);
            }

            /// <summary>
            /// Appends _Woman for PlayerChar.Woman and _Man for every other value, so
            /// RussianFlagHelmet becomes RussianFlagHelmet_Woman or RussianFlagHelmet_Man.
            /// </summary>
            void AddCustomization(string id, CustomizationPart part, string colorId)
            {
                if (_state.Character == PlayerChar.Woman)
                    id += "_Woman";
                else
                    id += "_Man";

                _state.Customization.Add(new CustomizationPartState() { Part = part, Id = id, Color = colorId });
            }

            /// <summary>
            /// The renames form a chain and must run in this order: epee3 moves to sabre3 before
            /// foil3 takes the name epee3, and so on down, so no renamed id is picked up by a later
            /// rename. epee2 and epee4 are removed before the renames, so the epee2 produced from
            /// foil2 is kept.
            /// </summary>
            void ConvertProperties()
            {
                _state.OwnedProperty.Remove("epee2");
                _state.OwnedProperty.Remove("epee4");
                ConvertStringInList(_state.OwnedProperty, "epee3", "sabre3");//сабля
                ConvertStringInList(_state.OwnedProperty, "foil3", "epee3");//Эпе
                ConvertStringInList(_state.OwnedProperty, "foli2", "foil3");//шпага
                ConvertStringInList(_state.OwnedProperty, "foli1", "foli2");//рапира
                ConvertStringInList(_state.OwnedProperty, "foil2", "epee2");//шпага перемещения
            }

            void ConvertLockers()
            {
                _state.UnlockedLockers.Remove("pirate_helmet_locker");
                _state.UnlockedLockers.Remove("club_mission_slot_5");
            }

            /// <summary>
            /// Replaces only the first occurrence, in place; an absent value leaves the list
            /// unchanged.
            /// </summary>
            void ConvertStringInList(List<string> list, string oldValue, string newValue)
            {
                var index = list.IndexOf(oldValue);
                if (index == -1)
                    return;

                list[index] = newValue;
            }

            void ProcessQuests()
            {
                // Iterates backwards so RemoveAt does not shift entries not yet visited; every
                // locker_quest60 entry is removed.
                for (int i = _state.QuestState.Count - 1; i >= 0; i--)
                    if (_state.QuestState[i].Id == "locker_quest60")
                        _state.QuestState.RemoveAt(i);
                

                // Adds each definition flagged AddToDefaultState that is not of class Quest and
                // not already present; QuestEventAchievement quests start with Completed set to 1,
                // and the rest keep the default.
                foreach (var questDef in _sharedLogicCore.Defs.Quests)
                {
                    if (!questDef.AddToDefaultState)
                        continue;

                    if (questDef.QuestClass == QuestClass.Quest)
                        continue;

                    if (_state.QuestState.Any(x => x.Id == questDef.Id))
                        continue;

                    var quest = new QuestState() { Id = questDef.Id };
                    if (questDef.QuestType == QuestType.QuestEventAchievement)
                        quest.Completed = 1;

                    _state.QuestState.Add(quest);
                }
            }

            /// <summary>
            /// For each passed boss level, unlocks the locker of every revenue whose Id equals the
            /// level's RevenueId, skipping lockers already present. First throws if a level state's
            /// Id has no definition.
            /// </summary>
            void GiveRevenueForBosses()
            {
                foreach (var levelState in _state.Levels)
                {
                    if (levelState.EventState != EventState.Passed)
                        continue;

                    var level = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == levelState.Id);
                    if (level.EventType != CampaignEventType.boss)
                        continue;

                    foreach (var revenue in _sharedLogicCore.Defs.Revenues)
                    {
                        if (revenue.Id != level.RevenueId)
                            continue;
                        
                        if (!_state.UnlockedLockers.Contains(revenue.LockerId))
                            _state.UnlockedLockers.Add(revenue.LockerId);
                    }
                }
            }

            void GiveCompensationForBanners()
            {
                // The backwards loop keeps indexing valid while removing. Each banner_pirate copy
                // refunds 25 Real and each banner_rfc copy refunds 15, so owning both gives 40.
                for (int i = _state.OwnedProperty.Count - 1; i >= 0; i--)
                {
                    if (_state.OwnedProperty[i] == "banner_pirate")
                    {
                        _state.Real += 25;
                        _state.OwnedProperty.RemoveAt(i);
                    }
                    else if (_state.OwnedProperty[i] == "banner_rfc")
                    {
                        _state.Real += 15;
                        _state.OwnedProperty.RemoveAt(i);
                    }
                }
            }

            void ResetClubMissions()
            {
                _state.ClubMissionStates.Clear();
            }

            void ConvertLevels()
            {
                // Grants one Real per level above 46: a player at level 50 receives 4, and anyone
                // at 46 or below receives nothing.
                int compensatedLevel = 46;
                var level = GetLevelByExp(_state.Experience);
                while (compensatedLevel < level)
                {
                    compensatedLevel++;
                    _state.Real += 1;
                }
            }

            /// <summary>
            /// Returns the index of the first experience definition whose threshold exceeds exp, or
            /// the table's count when none does. With thresholds 100, 250 and 500, exp 300 gives 2
            /// and exp 600 gives 3.
            /// </summary>
            int GetLevelByExp(int exp)
            {
                for (var i = 0; i < _sharedLogicCore.Defs.ExperienceDefs.Count; i++)
                {
                    var def = _sharedLogicCore.Defs.ExperienceDefs[i];
                    if (exp < def.Experience)
                    {
                        return i;
                    }
                }
                return _sharedLogicCore.Defs.ExperienceDefs.Count;
            }

            void SetIntroPassed()
            {
                // Writes through the core's State rather than _state; when called from
                // ProcessState these are the same object.
                _sharedLogicCore.State.TutorialSteps |= (int)TutorialFlags.IntroPassed;
            }

            void GiveAchievements()
            {
                int level = GetLevelByExp(_state.Experience);

                // Integer division, so 95 experience counts as 3 finished events.
                int finishedEventCount = _state.Experience / 30;
                QuestState quest = _state.QuestState.First(x => x.Id == "achievement_finish_event_1");
                quest.Completed = finishedEventCount;

                //выдача за набор оружия
                var itemsForNewSystem = new string[]
            {
                //полный комплект шпаги
                "sabre1",
                "epee1",
                "foli2",
                //полный комплект сабли
                "sabre2",
                "epee2",
                "foil3",
                //полный комплект рапиры
                "sabre3",
                "epee3"
                //локеры за оружия
            };

                // Counts owned items among the eight property ids above plus unlocked lockers
                // among the three ids below, so the result ranges from 0 to 11.
                int collectedWeaponCount = 0;
                foreach (var prop in itemsForNewSystem)
                {
                    if (_state.OwnedProperty.Contains(prop))
                    {
                        collectedWeaponCount++;
                    }
                }

                var itemsForOldSystem = new string[]
{
                "PvP_weapon_1",
                "PvP_weapon_2",
                "PvP_weapon_3"
            };

                foreach (var prop in itemsForOldSystem)
                {
                    if (_state.UnlockedLockers.Contains(prop))
                    {
                        collectedWeaponCount++;
                    }
                }
                quest = _state.QuestState.First(x => x.Id == "achievement_quest_collect_weapons_1");
                quest.Completed = collectedWeaponCount;

                //выдача за количество доступных экшнов
                quest = _state.QuestState.First(x => x.Id == "achievement_quest_open_all_actions");
                // Only levels above 24 mark the quest complete; otherwise its existing Completed
                // value is left as it was.
                if (level > 24)
                {
                    quest.Completed = 1;
                }
            }

            void ProcessPvP(DateTime currentTime)
            {
            }

            void UnlockLockerIfHaveOtherLocker(string locker1, string locker2)
            {
                if (_state.UnlockedLockers.Contains(locker1))
                {
                    if (!_state.UnlockedLockers.Contains(locker2))
                        _state.UnlockedLockers.Add(locker2);
                }
            }
        }

        class ConvertorV1_V2
        {
            private readonly SportsmanState _state;
            private readonly SharedLogicCore _sharedLogicCore;

            public ConvertorV1_V2(SharedLogicCore sharedLogic, SportsmanState state)
            {
                _state = state;
                _sharedLogicCore = sharedLogic;
            }

            public void Convert(DateTime currentTime)
            {
                RemoveCampaignProgress();
                _state.Version = 2;
            }

            /// <summary>
            /// Resets the campaign to the first entry of LevelTiers. Only that tier's levels are
            /// kept, test1 becomes CurrentActive and the rest wait for unlock, and each keeps its
            /// definition's Level.
            /// </summary>
            void RemoveCampaignProgress()
            {
                var firstTier = _sharedLogicCore.Defs.LevelTiers[0];
                var levels = _sharedLogicCore.Defs.LevelDefs.Where(x => x.Tier == firstTier.Tier);

                _state.Levels.Clear();
                foreach (var level in levels)
                    _state.Levels.Add(new CampaignLevelState(){Id = level.Id, 
                        EventState = level.Id == "test1" ? EventState.CurrentActive : EventState.WaitForUnlock, 
                        CurrenLevel = level.Level});

                // Clears the remaining campaign progress, resets PvP, switches to the first style
                // definition and reopens, activated, only the actions marked IsInitialAction.
                _state.CampaignEventWeights.Clear();
                _state.ClubCompletedMisttions.Clear();
                _state.EventTypes.Clear();
                _state.PvpState = new PvpState();
                _state.OpenedActions.Clear();
                _state.CurrentActionsSetId = _sharedLogicCore.Defs.Styles.First().Id;
                foreach (var actionDef in _sharedLogicCore.Defs.ActionDefs
                    .Where(actionDef => actionDef.IsInitialAction))
                {
                    _state.OpenedActions.Add(new BattleActionState() { IsActivated = true, Type = actionDef.Type });
                }

                _state.IsUnlockTierSequenceActive = false;

                //remove deprecated locker
                _state.UnlockedLockers.Remove("sword");
                // List.Remove on an id that is not present returns false and changes nothing, so
                // saves without these ids are unaffected.
                _state.UnlockedLockers.Remove("rapiere");
                _state.UnlockedLockers.Remove("sabre");
                _state.UnlockedLockers.Remove("mobility");
                _state.UnlockedLockers.Remove("tactic");
                _state.UnlockedLockers.Remove("str");
                _state.UnlockedLockers.Remove("opp");
                _state.UnlockedLockers.Remove("attack");
                _state.UnlockedLockers.Remove("defend");
                _state.UnlockedLockers.Remove("balance");
                _state.UnlockedLockers.Remove("temp");
                _state.UnlockedLockers.Remove("control");
                _state.UnlockedLockers.Remove("meance");

                //new initial achievements quest
                foreach (var questDef in _sharedLogicCore.Defs.Quests)
                {
                    // Adds missing achievement-class quests flagged for the default state; All is
                    // true on an empty list, so a save with no quests receives every one.
                    if (questDef.AddToDefaultState && questDef.QuestClass == QuestClass.Achievement)
                    {
                        if (_state.QuestState.All(x => x.Id != questDef.Id))
                        {
                            var quest = new QuestState() { Id = questDef.Id };
                            _state.QuestState.Add(quest);
                        }
                    }
                }

            }
        }

        class ConvertorV2_V3
        {
            private readonly SportsmanState _state;
            private readonly SharedLogicCore _sharedLogicCore;

            public ConvertorV2_V3(SharedLogicCore sharedLogic, SportsmanState state)
            {
                _state = state;
                _sharedLogicCore = sharedLogic;
            }

            public void Convert(DateTime currentTime)
            {
                // Copies Country into HomeCountry, overwriting any value already there.
                SetHomeCountry();
                _state.Version = 3;
            }

            void SetHomeCountry()
            {
                _state.HomeCountry = _state.Country;
            }
        }

        class ConvertorV3_V4
        {
            private readonly SportsmanState _state;
            private readonly SharedLogicCore _sharedLogicCore;

            public ConvertorV3_V4(SharedLogicCore sharedLogic, SportsmanState state)
            {
                _state = state;
                _sharedLogicCore = sharedLogic;
            }

            public void Convert(DateTime currentTime)
            {
                UpdateQuests();
                _state.Version = 4;
            }

            void UpdateQuests()
            {
                // Drops every quest whose id starts with achievement_reach_level and adds a fresh
                // achievement_reach_city_3 entry.
                _state.QuestState.RemoveAll(x => x.Id.StartsWith("achievement_reach_level"));
                _state.QuestState.Add(new QuestState { Id = "achievement_reach_city_3" });
            }
        }

        class ConvertorV4_V6
        {
            private readonly SportsmanState _state;
            private readonly SharedLogicCore _sharedLogicCore;

            public ConvertorV4_V6(SharedLogicCore sharedLogic, SportsmanState state)
            {
                _state = state;
                _sharedLogicCore = sharedLogic;
            }

            /// <summary>
            /// Handles saves at both version 4 and version 5, and writes 6 only after UpdateData
            /// returns.
            /// </summary>
            public void Convert(DateTime currentTime)
            {
                UpdateData(currentTime);
                _state.Version = 6;
            }

            void UpdateData(DateTime currentTime)
            {
                // Removes all quest_level quests, then uses a set of the remaining ids to add each
                // quest_event definition not already present.
                _state.QuestState.RemoveAll(x => x.Id.StartsWith("quest_level"));

                var questIds = new HashSet<string>();
                foreach (var questState in _state.QuestState)
                {
                    questIds.Add(questState.Id);
                }

                foreach (var def in _sharedLogicCore.Defs.Quests)
                {
                    if (def.Id.StartsWith("quest_event") && !questIds.Contains(def.Id))
                    {
                        _state.QuestState.Add(new QuestState { Id = def.Id });
                    }
                }

                // Replaces all pending notifications with a single message box built from these
                // text keys.
                _state.ActiveNotifications.Clear();
                var notification = new CommandMessgeBoxNotification
                {
                    Caption = "new_campaign_caption",
                    Description = "new_campaign_description",
                    AAction = "common_yes",
                };

                _state.ActiveNotifications.Add(new NotificationContainer
                {
                    CommandMessgeBoxNotification = notification,
                });

                // Relocks the Club menu button and club mission slots 3 to 5; First throws if no
                // menu button has the Id Club.
                _state.UnlockedLockers.Remove(_sharedLogicCore.Defs.MenuButtons.First(x => x.Id == "Club").LockerId);
                _state.UnlockedLockers.Remove("club_mission_slot_3");
                _state.UnlockedLockers.Remove("club_mission_slot_4");
                _state.UnlockedLockers.Remove("club_mission_slot_5");

                _state.ClubMissionStates.Clear();
                // Slots with a null or empty LockerId are open from the start, and each gets the
                // first mission defined for it. A slot with no mission throws, leaving Version
                // unchanged so the conversion is not marked done.
                var slots = _sharedLogicCore.Defs.ClubMissionSlots.Where(s => string.IsNullOrEmpty(s.LockerId)).ToArray();
                foreach (var slot in slots)
                {
                    var missions = _sharedLogicCore.Defs.ClubMission.Where(x => x.SlotId == slot.Id).ToArray();
                    if (missions.Length == 0)
                        throw new Exception("Not enough club missions for start");

                    var mission = missions[0];

                    _state.ClubMissionStates.Add(new ClubMissionState { Id = mission.Id });
                }

                // Unlocks the locker tied to every owned banner, weapon and customization item.
                foreach (var def in _sharedLogicCore.Defs.Banners)
                    AddLockerIfHasProperty(def.PropertyId, def.LockerId);

                foreach (var def in _sharedLogicCore.Defs.WeaponDefs)
                    AddLockerIfHasProperty(def.PropertyId, def.LockerId);

                foreach (var def in _sharedLogicCore.Defs.CustomizationDefs)
                    AddLockerIfHasProperty(def.PropertyId, def.LockerId);

                // Unlocks the first tower and flags that a new level is available.
                AddLocker("mk_first_tower");
                _state.NewLevelUnlocked = true;
            }

            private void AddLockerIfHasProperty(string propertyId, string lockerId)
            {
                // Requires the property to be owned and the locker id to be non-empty.
                if (_state.OwnedProperty.Contains(propertyId) && !string.IsNullOrEmpty(lockerId))
                    AddLocker(lockerId);
            }

            private void AddLocker(string lockerId)
            {
                // Adds the locker only when absent, so repeated calls leave a single entry.
                if (!_state.UnlockedLockers.Contains(lockerId))
                    _state.UnlockedLockers.Add(lockerId);
            }
        }
    }
}
