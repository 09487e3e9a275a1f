/*
 * Stand-in for the maker's DraviBex.SharedLogicBase library, which is not available here: the math
 * helpers the shared logic calls, written on System.Math.
 */
using System;

namespace DraviBex.SharedLogicBase
{
    public static class LordaraMathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Abs(float value)
        {
            return Math.Abs(value);
        }

        public static int RoundToInt(float value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static int Max(int a, int b, int c)
        {
            return Math.Max(a, Math.Max(b, c));
        }

        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }
    }
}
