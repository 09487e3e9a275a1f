/*
 * Records tutorial progress as bit flags in two integers of the shared state, TutorialSteps and
 * LearnedActions. Setters OR in a flag and raise an event, and queries require every bit of the
 * flag to be set.
 */
using System;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class TutorialModule
    {
        /// <summary>
        /// Covers the low six bits, and IsAllActionLearned needs all of them, so 0b111111 passes
        /// while 0b011111 does not.
        /// </summary>
        private const int AllActionsMask = 0b111111;

        private readonly SharedLogicCore _sharedLogicCore;

        public Action<TutorialFlags> OnTutorialFlagSet = (TutorialFlags flag) => { };
        public Action<TutorialActionFlags> OnActionLearned = (TutorialActionFlags action) => { };

        public TutorialModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        internal void SetTutorialInfoPassed(TutorialFlags flag)
        {
            // Setting a flag that is already set leaves the value as it is but still raises the
            // event.
            _sharedLogicCore.State.TutorialSteps |= (int)flag;
            OnTutorialFlagSet(flag);
        }

        internal void SetActionLearned(TutorialActionFlags flag)
        {
            _sharedLogicCore.State.LearnedActions |= (int)flag;
            OnActionLearned(flag);
        }

        public bool IsActionLearned(BattleActionType action)
        {
            switch (action)
            {
                case BattleActionType.Step: return IsActionLearned(TutorialActionFlags.Step);
                case BattleActionType.Sidle: return IsActionLearned(TutorialActionFlags.Sidle);
                case BattleActionType.Billet: return IsActionLearned(TutorialActionFlags.Billet);
                case BattleActionType.Bezpr: return IsActionLearned(TutorialActionFlags.Bezpr);
                case BattleActionType.CounterAttack: return IsActionLearned(TutorialActionFlags.CounterAttack);
                case BattleActionType.PickAttack: return IsActionLearned(TutorialActionFlags.PickAttack);
                // Action types outside these six count as learned.
                default:
                    return true;
            }
        }

        public bool IsAllActionLearned
        {
            get { return (_sharedLogicCore.State.LearnedActions & AllActionsMask) == AllActionsMask; }
        }

        public bool IsActionLearned(TutorialActionFlags flag)
        {
            // A multi-bit flag counts as learned only when all of its bits are set.
            return (_sharedLogicCore.State.LearnedActions & (int)flag) == (int)flag;
        }

        public bool IsStepPassed(TutorialFlags flag)
        {
            return (_sharedLogicCore.State.TutorialSteps & (int)flag) == (int)flag;
        }
    }
}
