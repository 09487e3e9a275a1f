/*
 * Checks the rotating PvP tournament, the PvP skill-point counter and the Elo tournament by
 * sending commands and simulated fights to a fresh game, and also tests the Elo calculator on its
 * own. Tournament progress is kept in game state and read back through PvpModule and
 * PvpTournament. Prize and completion events are recorded by handlers that are attached before the
 * fights. One helper builds the tournament update command, so every test moves the rotation
 * forward the same way.
 */
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.States;
using EloRating;
using Xunit;

namespace SharedLogic.Tests
{
    public class PvpTests
    {
        private static Command UpdateTournament()
        {
            return new Command { CommanPvpUpdateTournament = new CommandPvpUpdateTournament() };
        }

        [Fact]
        public void RotatingPvpTournaments()
        {
            var game = new Game();
            var pvp = game.Core.Context.PvpModule;
            var opponents = new PvpState();
            opponents.Opponents.Add(new SportsmanState { Name = "Rival" });

            // One PvP win is expected to give 50 tournament rating and 10 skill points, and to
            // reach step 0 of the first tournament.
            game.Fight("pvp_arena", EloRatingGameResult.Win);
            game.Send(new Command { CommandSetPvpState = new CommandSetPvpState { PvpState = opponents } });
            game.Send(new Command { CommandSetFacebookOpponentId = new CommandSetFacebookOpponentId { FacebookId = "fb_rival" } });
            game.Send(new Command { CommandSetLastVisitedTournamentId = new CommandSetLastVisitedTournamentId { TournamentId = "first_tournament" } });

            Assert.Equal(50, pvp.CurrentTournamentPRating);
            Assert.Equal("first_tournament_0", pvp.CurrentTournamentStep.Id);
            Assert.Equal(10, game.State.PvpSkillPoints);
            Assert.Equal(1, game.State.WinStatistics.WinsInPVP);
            Assert.Equal("Rival", pvp.GetState().Opponents[0].Name);
            Assert.Equal("fb_rival", pvp.FacebookOpponentId);
            Assert.Equal("first_tournament", pvp.LastVisitedPvpTournamentId);

            // The update moves on to the next tournament in the rotation and starts its rating
            // again at 0.
            game.Send(UpdateTournament());

            Assert.Equal("second_tournament", pvp.CurrentTournamentId);
            Assert.Equal(0, pvp.CurrentTournamentPRating);
        }

        [Fact]
        public void RatingIsClampedToTheStepsAndEachStepPrizeIsPaidOnce()
        {
            var game = new Game();
            var prizes = new List<string>();
            var completed = 0;
            game.Core.Context.PvpModule.OnGetPrize += prizes.Add;
            game.Core.Context.PvpModule.OnCompleteTournament += time => completed++;

            // At 50 per win, eight wins would come to 400, but the rating is held at 300. Each of
            // the three step prizes is reported once, in step order, and the completion event
            // fires a single time.
            for (var i = 0; i < 8; i++)
                game.Fight("pvp_arena", EloRatingGameResult.Win);

            Assert.Equal(300, game.State.CurrentTournamentPRating);
            Assert.Equal(new[] { "first_tournament_0", "first_tournament_1", "first_tournament_2" }, prizes);
            Assert.Equal(1, completed);
            Assert.Equal(3, game.State.ReachedTournamentStep);
        }

        [Fact]
        public void ATournamentSwitchesOnlyOnALaterDayAndSkipsLockedOnes()
        {
            var game = new Game();
            var pvp = game.Core.Context.PvpModule;
            // The tournament starts at midnight of the current date. After 13 hours the first
            // tournament is kept and the begin timestamp is expected to equal the current date's
            // midnight. After 25 hours in total the date is later, so the update switches to the
            // second tournament.
            game.State.CurrentTournamentBeginTimestamp = game.Time.Date.Ticks;

            game.Time = game.Time.AddHours(13);
            game.Send(UpdateTournament());
            Assert.Equal("first_tournament", pvp.CurrentTournamentId);
            Assert.Equal(game.Time.Date.Ticks, game.State.CurrentTournamentBeginTimestamp);

            game.Time = game.Time.AddHours(12);
            game.Send(UpdateTournament());
            Assert.Equal("second_tournament", pvp.CurrentTournamentId);
        }

        [Fact]
        public void PvpSkillPointsRiseOnWinsAndFallOnLosses()
        {
            var game = new Game();

            // A win adds 10 points, as in the rotation test. Since the total ends at 5, the loss
            // and the draw together take away 5.
            game.Fight("pvp_arena", EloRatingGameResult.Win);
            game.Fight("pvp_arena", EloRatingGameResult.Loss);
            game.Fight("pvp_arena", EloRatingGameResult.Draw);

            Assert.Equal(5, game.State.PvpSkillPoints);
        }

        [Fact]
        public void EloTournament()
        {
            var game = new Game();
            var tournament = game.Core.Context.PvpTournament;

            // The update builds a tournament with 50 players and 3 opponents. Each opponent entry
            // is an index into Players.
            game.Send(new Command { CommandTournamentTryUpdate = new CommandTournamentTryUpdate() });

            var data = tournament.PvpTournamentData;
            Assert.Equal(50, data.Players.Count);
            Assert.Equal(3, data.Opponents.Count);
            var opponent = data.Players[data.Opponents[0]];
            // Beating one opponent raises the rating above 400, copies it into the player's own
            // entry in Players, leaves 8 fights remaining and keeps the player in Bronze.
            game.Send(new Command { CommandTournamentProcessResults = new CommandTournamentProcessResults { OpponentUid = opponent.UserId, Result = EloRatingGameResult.Win } });

            Assert.Equal(1, tournament.TournamentRating.PlayedGames);
            Assert.True(tournament.TournamentRating.Rating > 400);
            Assert.Equal(tournament.TournamentRating.Rating, tournament.PvpTournamentData.Players.First(p => p.UserId == game.State.UserId).Rating.Rating);
            Assert.Equal(8, tournament.PvpTournamentData.FightsRemain);
            Assert.Equal(EloDivision.Bronze, tournament.GetEloDivision(game.State.TournamentRating.Rating));
            Assert.Equal(tournament.GetSocialPlayer(opponent.UserId).FirstName, tournament.GetSocialPlayer(opponent.UserId).FirstName);
        }

        [Fact]
        public void AnEloTournamentEndsAfterItsTenthFight()
        {
            var game = new Game();
            var tournament = game.Core.Context.PvpTournament;
            game.Send(new Command { CommandTournamentTryUpdate = new CommandTournamentTryUpdate() });

            // The tournament data is read again on each pass, so every loss is recorded against
            // the first opponent in the current list. After ten results no fights or opponents are
            // left.
            for (var i = 0; i < 10; i++)
            {
                var data = tournament.PvpTournamentData;
                var opponent = data.Players[data.Opponents[0]];
                game.Send(new Command { CommandTournamentProcessResults = new CommandTournamentProcessResults { OpponentUid = opponent.UserId, Result = EloRatingGameResult.Loss } });
            }

            Assert.Equal(10, tournament.TournamentRating.PlayedGames);
            Assert.Equal(0, tournament.PvpTournamentData.FightsRemain);
            Assert.Empty(tournament.PvpTournamentData.Opponents);
        }

        [Fact]
        public void EloRatingsMoveByTheExpectedScore()
        {
            // These numbers match the standard Elo update with a factor of 32. With equal ratings
            // of 400 the expected score is 0.5, so a win moves each side by 32 × 0.5 = 16. At 416
            // against 800 the expected score is about 0.099, so a draw adds 32 × (0.5 − 0.099) ≈
            // 12.8, rounded to 13, and the stronger side drops from 800 to 787.
            var calculator = new EloRatingCalculator();
            var player = new EloPlayer { Rating = 400 };
            var equal = new EloPlayer { Rating = 400 };
            var stronger = new EloPlayer { Rating = 800 };

            calculator.ProcessGameResult(player, equal, EloRatingGameResult.Win);
            Assert.Equal(416, player.Rating);
            Assert.Equal(384, equal.Rating);

            calculator.ProcessGameResult(player, stronger, EloRatingGameResult.Draw);
            Assert.Equal(429, player.Rating);
            Assert.Equal(787, stronger.Rating);
            Assert.Equal(2, player.PlayedGames);
            Assert.Equal(1, stronger.PlayedGames);

            // The division boundaries are checked here: 599 is still Bronze and 600 is the first
            // Silver rating.
            Assert.Equal(EloDivision.Bronze, calculator.GetDivision(599));
            Assert.Equal(EloDivision.Silver, calculator.GetDivision(600));
            Assert.Equal(EloDivision.Platinum, calculator.GetDivision(2000));
        }
    }
}
