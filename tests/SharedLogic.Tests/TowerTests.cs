/*
 * Checks a tower challenge run: starting it, fighting its contests, leaderboard scoring, energy,
 * rewards, and how a loss or leaving ends the run. TowerGame seeds a save with the Tokens locker
 * unlocked and the daily win quest removed. Contest sends the battle-started command and then
 * fights the tower's current level, which the run moves forward after each win.
 */
using System;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class TowerTests
    {
        private static Game TowerGame()
        {
            return new Game(s =>
            {
                s.UnlockedLockers.Add("Tokens");
                s.QuestState.RemoveAll(q => q.Id == "daily_win_1");
            });
        }

        private static void Contest(Game game, EloRatingGameResult result, int punctures = 5, int blocks = 0, bool flawless = false)
        {
            game.Send(new Command { CommandMkBattleStarted = new CommandMkBattleStarted() });
            // A flawless contest passes zero opponent hits, and any other contest passes two.
            game.Fight(game.Core.Context.MkTowerModule.CurrentLevelId, result, punctures, flawless ? 0 : 2, blocks);
        }

        [Fact]
        public void TowerChallenge()
        {
            var game = TowerGame();
            var tower = game.Core.Context.MkTowerModule;

            game.Send(new Command { CommandMkTowerStarted = new CommandMkTowerStarted() });
            Contest(game, EloRatingGameResult.Win);
            game.Send(new Command { CommandEnteredLeaderboardScreen = new CommandEnteredLeaderboardScreen() });
            game.Send(new Command { CommandAdvertisementForMkEnergy = new CommandAdvertisementForMkEnergy() });

            Assert.True(tower.IsStarted);
            Assert.Equal(1, tower.TotalWins);
            Assert.Equal("tower_1_2", tower.CurrentLevelId);
            Assert.Equal(150, game.Core.LeaderboardPoints);
            // After one contest the MK energy reads 3 and the advertisement energy reads 0, so a
            // second advertisement request throws.
            Assert.Equal(3, game.Core.Context.MkEnergy.GetCurrentAmount(game.Time));
            Assert.Equal(0, game.Core.Context.AdvertisementEnergy.GetCurrentAmount(game.Time));
            Assert.Throws<Exception>(() => game.Send(new Command { CommandAdvertisementForMkEnergy = new CommandAdvertisementForMkEnergy() }));
        }

        [Fact]
        public void WinsScoreByTheRulePayOnceAndTheLastContestOfALevelPaysTowerMoney()
        {
            var game = TowerGame();
            var tower = game.Core.Context.MkTowerModule;
            game.Send(new Command { CommandMkTowerStarted = new CommandMkTowerStarted() });

            for (var i = 0; i < 3; i++)
                Contest(game, EloRatingGameResult.Win);
            // Three wins score 150, 165 and 180, each 15 more than the one before, and bring
            // in-game money to 40.
            Assert.Equal(150 + 165 + 180, game.Core.LeaderboardPoints);
            Assert.Equal(2 * 10 + 10 + 10, game.State.Ingame);

            // The fourth win is flawless, with 3 punctures and 2 blocks. It records a bonus of
            // 962, adds 10 plus 100 in-game money and unlocks the first-tower locker.
            Contest(game, EloRatingGameResult.Win, punctures: 3, blocks: 2, flawless: true);
            Assert.Equal(962, tower.LastWinLeaderboardPointsBonus);
            Assert.Equal(40 + 10 + 100, game.State.Ingame);
            Assert.False(game.Core.Context.LockerModule.IsLocked("mk_first_tower"));

            var towerWon = 0;
            tower.TowerWon += wasCompleted => towerWon++;
            // Contests 5 to 12 finish the tower. Tower money reaches 150, TowerWon fires once, and
            // the run resets to not started with 0 wins.
            for (var i = 4; i < 12; i++)
                Contest(game, EloRatingGameResult.Win);
            Assert.Equal(50 + 100, game.State.TowerMoney);
            Assert.Equal(1, towerWon);
            Assert.True(game.State.MkTowerState.TowerCompleted);
            Assert.False(tower.IsStarted);
            Assert.Equal(0, tower.TotalWins);
        }

        [Fact]
        public void ADefeatOrLeavingDuringABattleEndsTheRunButKeepsThePoints()
        {
            var game = TowerGame();
            var tower = game.Core.Context.MkTowerModule;
            game.Send(new Command { CommandMkTowerStarted = new CommandMkTowerStarted() });
            Contest(game, EloRatingGameResult.Win);

            // A loss ends the run and sets wins to 0 but keeps the 150 points. A new run's win
            // adds 150 more, and entering the leaderboard screen after a battle has started also
            // ends the run, keeping all 300 points.
            Contest(game, EloRatingGameResult.Loss);
            Assert.False(tower.IsStarted);
            Assert.Equal(0, tower.TotalWins);
            Assert.Equal(150, tower.LeaderbardPoints);

            game.Send(new Command { CommandMkTowerStarted = new CommandMkTowerStarted() });
            Contest(game, EloRatingGameResult.Win);
            game.Send(new Command { CommandMkBattleStarted = new CommandMkBattleStarted() });
            game.Send(new Command { CommandEnteredLeaderboardScreen = new CommandEnteredLeaderboardScreen() });
            Assert.False(tower.IsStarted);
            Assert.Equal(300, tower.LeaderbardPoints);
        }
    }
}
