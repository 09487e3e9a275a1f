/*
 * Checks the fight statistics and win counters in PlayerStatisticsModule and WinStatisticsModule
 * as simulated campaign and PvP fights and statistics commands go through a fresh game. This
 * includes how wins, losses, draws, streaks, the flag bits, the reset-shown flag and the tier
 * reset are counted.
 */
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void Statistics()
        {
            var game = new Game();
            var statistics = game.Core.Context.PlayerStatisticsModule;
            var wins = game.Core.Context.WinStatisticsModule;

            // One campaign win and one PvP win are fought. PlayerTotalFight and WinFight count
            // only the campaign fight, PVE and PVP wins are counted separately, and the two wins
            // form a streak of 2.
            game.Fight("reutlingen_1", EloRatingGameResult.Win);
            game.Fight("pvp_arena", EloRatingGameResult.Win);
            game.Send(new Command { CommandSetStatisticFlag = new CommandSetStatisticFlag { Flag = 3 } });
            game.Send(new Command { CommandResetShowed = new CommandResetShowed() });

            Assert.Equal(1, statistics.PlayerTotalFight);
            Assert.Equal(1, statistics.WinFight);
            Assert.Equal("foil_05", statistics.FavoriteWeapon);
            Assert.Equal("classic", statistics.FavoriteStyleGroup);
            Assert.Equal(1, wins.PVEWins);
            Assert.Equal(1, wins.PVPWins);
            Assert.Equal(2, wins.MaxWinStreak);
            Assert.True(wins.StatisticsResetShowed);
            Assert.True(game.Core.Context.Queries.IsStatisticFlagSet(3));

            // Cleaning the tier statistics sets the win and total fight counts back to 0.
            game.Send(new Command { CommandCleanPlayerFightStaticTier = new CommandCleanPlayerFightStaticTier() });
            Assert.Equal(0, statistics.WinFight);
            Assert.Equal(0, statistics.TotalFight);
        }

        [Fact]
        public void ALostCampaignFightCountsAsALossADrawNotAtAllAndALossEndsTheStreak()
        {
            var game = new Game();
            var statistics = game.Core.Context.PlayerStatisticsModule;

            // A win, a loss and a draw on one level. The draw counts in PlayerTotalFight and
            // TotalPVEBattles but not in TotalFight, and the loss resets the current streak to 0.
            game.Fight("reutlingen_2", EloRatingGameResult.Win);
            game.Fight("reutlingen_2", EloRatingGameResult.Loss);
            game.Fight("reutlingen_2", EloRatingGameResult.Draw);

            Assert.Equal(1, statistics.WinFight);
            Assert.Equal(1, statistics.LoseFight);
            Assert.Equal(2, statistics.TotalFight);
            Assert.Equal(3, statistics.PlayerTotalFight);
            Assert.Equal(0, game.State.WinStatistics.CurrentWinStreak);
            Assert.Equal(3, game.Core.Context.WinStatisticsModule.TotalPVEBattles);
        }
    }
}
