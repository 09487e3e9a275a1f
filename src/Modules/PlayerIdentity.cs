/*
 * Holds the player's identity on the shared state: name, current and home country, linked social
 * account ids, and flags for spotted items and visited menus. Every member reads or writes fields
 * of the state owned by the SharedLogicCore given to the constructor, so the class keeps no data
 * of its own. Register applies a registration command, updates the banner and raises the change
 * events. Linking the first Facebook id grants a one-off revenue through RevenueUtils and marks a
 * tutorial flag. Callers react by subscribing to the public Action fields.
 */
using System;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogic;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.SharedLogicBase;
using S = DraviBex.SharedLogic.States;


namespace DraviBex.SharedLogic.Modules
{
    public class PlayerIdentity
    {
        /// <summary>
        /// Id of the revenue definition looked up in Defs.Revenues when the first Facebook id is
        /// linked; First throws if no definition has this id.
        /// </summary>
        public const string FacebookLoginRevenueId = "FacebookLoginRevenueId";

        /// <summary>
        /// Each event starts as an empty delegate, so the code invokes it directly with no null
        /// check; subscribers add handlers with += or replace the default by assigning.
        /// </summary>
        public Action OnChangePlayerName = () => { };
        public Action OnChangePlayerCountry = () => { };
        public Action OnMenuVisited = () => { };
        public Action<string> OnLockerUnlocked = s => { };
        public Action<string> OnPropertyOwned = s => { };

        private SharedLogicCore _sharedLogicCore;

        public PlayerIdentity(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        public string PlayerName
        {
            // Returns String.Clone of the stored name, which in .NET is the same string instance.
            get { return (string) _sharedLogicCore.State.Name.Clone(); }
        }

        public string PlayerCountry
        {
            get { return (string) _sharedLogicCore.State.Country.Clone(); }
        }

        public string HomeCountry
        {
            get { return _sharedLogicCore.State.HomeCountry; }
        }

        internal void OverrideUserId(int newId)
        {
            _sharedLogicCore.State.UserId = newId;
            _sharedLogicCore.Log("Set user id to " + newId);
        }

        internal void SetItemSpotted(string itemId)
        {
            // Duplicate ids are ignored, so SpottedItems holds each id at most once.
            if (_sharedLogicCore.State.SpottedItems.Contains(itemId)) return;
            _sharedLogicCore.State.SpottedItems.Add(itemId);
        }

        public bool IsItemSpotted(string itemId)
        {
            // The player's current country also counts as spotted, even if it was never added to
            // SpottedItems.
            return _sharedLogicCore.State.SpottedItems.Contains(itemId) || _sharedLogicCore.State.Country == itemId;
        }

        internal void SetMenuVisited(string menuId)
        {
            if (_sharedLogicCore.State.VisitedMenus.Contains(menuId)) return;
            _sharedLogicCore.State.VisitedMenus.Add(menuId);
            // The event fires only on a menu's first visit and never for MainMenu.
            if (menuId != "MainMenu") OnMenuVisited();
        }

        public bool IsMenuVisited(string menuId)
        {
            return _sharedLogicCore.State.VisitedMenus.Contains(menuId);
        }

        internal void Register(S.CommandRegistration cmd)
        {
            if (!string.IsNullOrEmpty(cmd.Country))
            {
                // With SetHomeCountry set, HomeCountry and Country both take the command's
                // country; otherwise HomeCountry keeps its value.
                if (cmd.SetHomeCountry) 
                    _sharedLogicCore.State.HomeCountry = _sharedLogicCore.State.Country = cmd.Country;
                else
                    _sharedLogicCore.State.Country = cmd.Country;

                // The banner follows the new country before listeners hear of the change.
                _sharedLogicCore.Context.BannerModule.SetBanner(cmd.Country);
                OnChangePlayerCountry();
            }
            // A null or empty name leaves the stored name unchanged, so one command can change the
            // country only, the name only, or both.
            if (!string.IsNullOrEmpty(cmd.Name))
            {
                _sharedLogicCore.State.Name = cmd.Name;
                OnChangePlayerName();
            }
        }

        internal void SetFacebookId(string facebookId, DateTime dateTime)
        {
            _sharedLogicCore.Log("SetFacebookId " + facebookId + " old id: " + _sharedLogicCore.State.FacebookId);
            // The reward is given only when no Facebook id was stored before, so relinking or
            // changing the id later gives nothing; the new id is stored afterwards in every case.
            if (string.IsNullOrEmpty(_sharedLogicCore.State.FacebookId))
            {
                var revenueDef = _sharedLogicCore.Defs.Revenues.First(x => x.Id == FacebookLoginRevenueId);
                _sharedLogicCore.Log("Give revenue: " + revenueDef.LockerId + " " + revenueDef.PropertyId + " " + revenueDef.Real + " " + revenueDef.Ingame);
                // The first two callbacks forward the revenue's property id and locker id to
                // OnPropertyOwned and OnLockerUnlocked; the third does nothing.
                RevenueUtils.GiveRevenue(_sharedLogicCore, revenueDef, dateTime, r => OnPropertyOwned(revenueDef.PropertyId), r =>OnLockerUnlocked(revenueDef.LockerId), r => { });
                _sharedLogicCore.Context.TutorialModule.SetTutorialInfoPassed(S.TutorialFlags.FBaasFake);
            }        
            _sharedLogicCore.State.FacebookId = facebookId;      
        }

        internal void SetPlayGamesId(string playGamesId, DateTime dateTime)
        {
            _sharedLogicCore.Log("Set PlayGamesId " + playGamesId + " old id: " + _sharedLogicCore.State.PlayGamesId);
            _sharedLogicCore.State.PlayGamesId = playGamesId;
        }

        internal void SetGameCenterId(string gameCenterId, DateTime dateTime)
        {
            _sharedLogicCore.Log("Set GameCenterId " + gameCenterId + " old id: " + _sharedLogicCore.State.GameCenterId);
            _sharedLogicCore.State.GameCenterId = gameCenterId;
        }

        internal void SetTierUnlockSequence(bool isSequenceActive)
        {
            _sharedLogicCore.State.IsUnlockTierSequenceActive = isSequenceActive;
        }

        /// <summary>
        /// Counts achievement quests whose Completed has reached the definition's Amount but whose
        /// revenue is not yet used; for example, Completed 5 against Amount 5 with RevenueUsed
        /// false counts one. Each quest id in the state must exist in QuestsById, or the indexer
        /// throws.
        /// </summary>
        public int GetUnusedRevenueCount()
        {
            var count = 0;
            foreach (var qs in _sharedLogicCore.State.QuestState)
            {
                var def = _sharedLogicCore.Defs.QuestsById[qs.Id];
                if (def.QuestClass != S.QuestClass.Achievement) continue;
                
                if (!qs.RevenueUsed && qs.Completed >= def.Amount)
                    count++;
            }
            return count;
        }
    }
}
