/*
 * Keeps the active style, an action set named by CurrentActionsSetId, in step with the experience
 * of its style group. Setting a style rebuilds OpenedActions from the style definition. Adding
 * experience to the current group can switch automatically to the highest style whose MinExp the
 * group has reached, raising OnStyleChanged, OnStyleLeveledUp and, at the group's top style,
 * OnStyleReachMaxLevel.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class StyleModule
    {
        private SharedLogicCore _sharedLogicCore;
        public Action OnStyleChanged = () => { };
        public Action OnStyleLeveledUp = () => { };
        public Action OnStyleReachMaxLevel = () => { };

        public StyleModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        /// <summary>
        /// Does nothing for the current style; throws for an id absent from defs or for a style
        /// whose locker is still locked.
        /// </summary>
        internal void SetCurrentStyle(string styleId)
        {
            if (CurrentStyle == styleId)
                return;
            
            var styleDef = _sharedLogicCore.Defs.Styles.FirstOrDefault(x => x.Id == styleId);
            if (styleDef == null)
            {
                throw new Exception("Style " + styleId + " doesn't exist in defs");
            }

            if (_sharedLogicCore.Context.LockerModule.IsLocked(styleDef.LockerId))
            {
                throw new Exception("Can't set style " + styleId + " as active - it is locked");
            }

            ApplyStyle(styleDef);
        }

        private void ApplyStyle(StyleDef styleDef)
        {
            var styleId = styleDef.Id;
            // OpenedActions is cleared first, so it ends up holding exactly the style's actions,
            // all activated.
            _sharedLogicCore.State.OpenedActions.Clear();
            foreach(var actionType in styleDef.Actions)
                _sharedLogicCore.State.OpenedActions.Add(new BattleActionState() { IsActivated = true, Type = actionType });

            _sharedLogicCore.State.CurrentActionsSetId = styleId;


            OnStyleChanged();
        }

        void SetStyleGroupExp(string styleGroupId, int exp)
        {
            var styleGroup = _sharedLogicCore.State.StyleGroupState.FirstOrDefault(x => x.StyleGroupId == styleGroupId);
            if (styleGroup == null)
            {
                styleGroup = new StyleGroupState() { StyleGroupId = styleGroupId };
                _sharedLogicCore.State.StyleGroupState.Add(styleGroup);
            }

            styleGroup.Exp = exp;
            // Re-evaluates the current style's group rather than styleGroupId; in this class the
            // only caller passes the current group.
            TrySetLastUnlockedStyleInGroup(CurrentStyleGroup);
        }

        public int GetStyleGroupExp(string styleGroupId)
        {
            return GetStyleGroupState(styleGroupId).Exp;
        }

        internal void AddExpToCurrentStyleGroup(int amount)
        {
            // An AddExpForReward perk scales the gain with rounding, so 10 exp at a coefficient of
            // 1.5 becomes 15; without the perk the amount is unchanged.
            var perc = _sharedLogicCore.Context.PerkModule.GetPercCoeff(PerkType.AddExpForReward);
            if (perc.HasValue)
                amount = LordaraMathf.RoundToInt(amount * perc.Value);
            var currentExp = GetStyleGroupExp(CurrentStyleGroup);
            SetStyleGroupExp(CurrentStyleGroup, currentExp + amount);
        }

        public StyleGroupState GetStyleGroupState(string styleGroupId)
        {
            // A group missing from state yields a new, unsaved entry rather than null.
            var styleGroup = _sharedLogicCore.State.StyleGroupState.FirstOrDefault(x => x.StyleGroupId == styleGroupId)
                ?? new StyleGroupState() { StyleGroupId = styleGroupId };
            return FencingSerialization.FencingSerializer.Clone(styleGroup);
        }

        void TrySetLastUnlockedStyleInGroup(string styleGroupId)
        {
            var prevStyle = CurrentStyle;
            
            var styleInGroup = CurrentStyleInGroup(styleGroupId);
            // ApplyStyle raises OnStyleChanged first; the level-up and max-level events follow
            // only when the style actually changed.
            if (styleInGroup.Id != CurrentStyle)
                ApplyStyle(styleInGroup);
            if (prevStyle != CurrentStyle)
            {
                OnStyleLeveledUp();
                var currentStyleDef = _sharedLogicCore.Defs.Styles.First(x => x.Id == CurrentStyle);
                // The top style is the one with the largest MinExp in the group.
                var theMostExpensiveStyle = _sharedLogicCore.Defs.Styles
                    .Where(x => x.GroupId == currentStyleDef.GroupId)
                    .OrderByDescending(x => x.MinExp).First();
                if (currentStyleDef.Id == theMostExpensiveStyle.Id)
                {
                    OnStyleReachMaxLevel();
                }
            }
        }

        public StyleDef CurrentStyleInGroup(string styleGroupId)
        {
            var exp = GetStyleGroupExp(styleGroupId);
            // Picks the last matching definition in defs order, so with styles listed at MinExp 0,
            // 300 and 600 and exp 450, it returns the 300 one; it throws when none match.
            return _sharedLogicCore.Defs.Styles.Last(x => x.GroupId == styleGroupId && x.MinExp <= exp);
        }

        public string CurrentStyleGroup
        {
            get
            {
                var styleDef = _sharedLogicCore.Defs.Styles.FirstOrDefault(x => x.Id == CurrentStyle);
                return styleDef.GroupId;
            }
        }

        public string CurrentStyle
        {
            get
            {
                return _sharedLogicCore.State.CurrentActionsSetId;
            }
        }
    }
}
