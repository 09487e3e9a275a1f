/*
 * Elo rating for the PvP tournament: after a game both players move by K times the difference
 * between their score (win 1, draw 0.5, loss 0) and the score their rating gap made expected.
 */
using System;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogicBase;

namespace EloRating
{
    public enum EloDivision
    {
        Bronze,
        Silver,
        Gold,
        Platinum
    }

    public class EloRatingCalculator
    {
        private const float KFactor = 32f;
        private const int DivisionWidth = 200;
        private const int SilverRating = 600;

        public void ProcessGameResult(EloPlayer player, EloPlayer opponent, EloRatingGameResult result)
        {
            float score;
            switch (result)
            {
                case EloRatingGameResult.Win: score = 1f; break;
                case EloRatingGameResult.Draw: score = 0.5f; break;
                case EloRatingGameResult.Loss: score = 0f; break;
                default: throw new ArgumentException("Not a game result: " + result);
            }
            var expected = 1f / (1f + (float)Math.Pow(10, (opponent.Rating - player.Rating) / 400f));
            var change = LordaraMathf.RoundToInt(KFactor * (score - expected));
            player.Rating += change;
            opponent.Rating -= change;
            player.PlayedGames++;
            opponent.PlayedGames++;
        }

        /// <summary>
        /// Bands of 200 rating points: below 600 Bronze, then Silver, Gold and from 1000 on Platinum.
        /// </summary>
        public EloDivision GetDivision(int rating)
        {
            if (rating < SilverRating)
                return EloDivision.Bronze;
            return (EloDivision)Math.Min((rating - SilverRating) / DivisionWidth + 1, (int)EloDivision.Platinum);
        }
    }
}
