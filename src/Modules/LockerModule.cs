/*
 * Decides whether a named feature lock is open. A lock opens either when Unlock records it in
 * State.UnlockedLockers, or when its definition's campaign mission is completed at stage 0. A
 * banner perk can also open the coach customization lock. Unlock records each id once and raises
 * OnLockerUnlocked only the first time.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class LockerModule
    {
        SharedLogicCore _sharedLogicCore;
        private PerkModule _perkModule;

        public Action<string> OnLockerUnlocked = s => { };

        public LockerModule(SharedLogicCore sharedLogicCore, PerkModule perkModule)
        {
            _sharedLogicCore = sharedLogicCore;
            _perkModule = perkModule;
        }

        public bool IsLocked(string lockerId)
        {
            // A null or empty id never locks anything, so items without a locker are always open.
            if (string.IsNullOrEmpty(lockerId))
            {
                return false;
            }
            if (_sharedLogicCore.State.UnlockedLockers.Contains(lockerId))
            {
                return false;
            }
            LockerDef lockerDef;
            if (!_sharedLogicCore.Defs.LockerDefsById.TryGetValue(lockerId, out lockerDef))
            {
                // Ids not in UnlockedLockers must have a definition; an unknown id throws rather
                // than reading as locked.
                throw new Exception("Missing locker definition: " + lockerId);
            }
            bool isCampLevelCompleted = false;
            foreach (var levelState in _sharedLogicCore.State.Levels)
            {
                // Only the first level state with the mission's id is checked. A mission with no
                // level state at all leaves the lock closed.
                if (levelState.Id == lockerDef.MissionId)
                {
                    CampaignLevelDef levelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == levelState.Id);
                    // Completion counts only when the level's definition has Stage 0.
                    isCampLevelCompleted = levelDef.Stage == 0 && levelState.EventState == EventState.Passed;
                    break;
                }
            }

            // A CoachCustomizationLock perk on the current banner opens "coach_customization"
            // regardless of mission progress.
            if (_perkModule.GetPercCoeff(PerkType.CoachCustomizationLock).HasValue &&
                lockerId == "coach_customization")
            {
                return false;
            }
            // "Never_Unlock" stays locked whatever the mission progress, and opens only through
            // the UnlockedLockers list checked above.
            return lockerDef.Id == "Never_Unlock" || !isCampLevelCompleted;
        }

        internal void Unlock(string lockerId)
        {
            // Unknown ids throw here, so no id can be recorded that IsLocked would later fail to
            // find.
            if (_sharedLogicCore.Defs.LockerDefs.All(x => x.Id != lockerId))
            {
                throw new Exception("Locker " + lockerId + " doesn't exist in defs!");
            }
            if (!_sharedLogicCore.State.UnlockedLockers.Contains(lockerId))
            {
                _sharedLogicCore.State.UnlockedLockers.Add(lockerId);
                OnLockerUnlocked(lockerId);
            }
        }

        /// <summary>
        /// Unlocks every non-empty locker id referenced by menu buttons, customizations, weapons,
        /// style groups, club mission slots and banners. Ids already recorded are skipped by Unlock
        /// without raising the event.
        /// </summary>
        internal void DebugUnlockAll()
        {
            foreach (var buttonDef in _sharedLogicCore.Defs.MenuButtons)
            {
                if (!string.IsNullOrEmpty(buttonDef.LockerId)) Unlock(buttonDef.LockerId);
            }

            foreach (var customizationDef in _sharedLogicCore.Defs.CustomizationDefs)
            {
                if (!string.IsNullOrEmpty(customizationDef.LockerId)) Unlock(customizationDef.LockerId);
            }

            foreach (var weaponDef in _sharedLogicCore.Defs.WeaponDefs)
            {
                if (!string.IsNullOrEmpty(weaponDef.LockerId)) Unlock(weaponDef.LockerId);
            }
            foreach (var styleGroupDef in _sharedLogicCore.Defs.StyleGroups)
            {
                if (!string.IsNullOrEmpty(styleGroupDef.LockerId)) Unlock(styleGroupDef.LockerId);
            }
            foreach (var clubMissionSlot in _sharedLogicCore.Defs.ClubMissionSlots)
            {
                if (!string.IsNullOrEmpty(clubMissionSlot.LockerId)) Unlock(clubMissionSlot.LockerId);
            }
            foreach (var bannerDef in _sharedLogicCore.Defs.Banners)
            {
                if (!string.IsNullOrEmpty(bannerDef.LockerId)) Unlock(bannerDef.LockerId);
            }
        }
    }
}
