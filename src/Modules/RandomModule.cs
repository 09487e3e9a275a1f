/*
 * Linear congruential pseudo-random source whose seed lives in the shared state, so the sequence
 * persists with the save and replays from a given seed; every helper and Shuffle advance it
 * through Random.
 */
using System;
using System.Collections.Generic;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    public class RandomModule
    {
        private SharedLogicCore _sharedLogic;

        public RandomModule(SharedLogicCore sharedLogic)
        {
            _sharedLogic = sharedLogic;
        }

        internal float Random()
        {
            // Next seed is (seed * 9301 + 49297) mod 233280, computed in long; from seed 0 this
            // gives 49297 and returns about 0.2113.
            int randomSeed = (int)((_sharedLogic.State.RandomSeed * 9301L + 49297L) % 233280L);
            _sharedLogic.State.RandomSeed = randomSeed;
            return randomSeed / 233280f;
        }

        internal int RandomInt(int max)
        {
            return (int)(Random() * max);
        }

        internal int RandomInt(int min, int max)
        {
            int intRange = max - min;
            return RandomInt(intRange) + min;
        }

        internal float RandomFloat(float min, float max)
        {
            var range = LordaraMathf.Abs(max - min);
            return Math.Min(min, max) + Random() * range;
        }

        /// <summary>
        /// Randomly shuffles the specified list.
        /// </summary>
        /// <param name="list">The list to shuffle.</param>
        public void Shuffle<T>(IList<T> list)
        {
            int n = list.Count;

            // Walks from the end, swapping position n with a random index from 0 to n and
            // consuming one seed step per pass; lists of 0 or 1 items are left untouched.
            while (n > 1)
            {
                n--;
                int k = RandomInt(n + 1);

                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
