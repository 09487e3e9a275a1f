/*
 * Sends the debug commands (unlock all with money and a nested fight result, quest reroll and
 * daily reward) and checks that lockers open, currencies add up and battle quests are replaced one
 * for one.
 */
using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class DebugTests
    {
        [Fact]
        public void DebugCommands()
        {
            var game = new Game();
            // The battle quest ids before the reroll, kept to check that none of them survive it.
            var battleQuests = game.State.QuestState.Where(q => game.Defs.QuestsById[q.Id].QuestClass == QuestClass.Battle).Select(q => q.Id).ToList();

            game.Send(new Command
            {
                CommandUnlockAll = new CommandUnlockAll
                {
                    unlockAll = true, ingameAmount = 100, realAmount = 7,
                    CommandPvpProcessResults = new CommandPvpProcessResults { CurrentLevel = "reutlingen_1", Result = EloRatingGameResult.Win, OpponentHits = 1 }
                }
            });
            game.Send(new Command { CommandRerollQuests = new CommandRerollQuests() });
            game.Send(new Command { CommandDebugDailyReward = new CommandDebugDailyReward() });

            Assert.False(game.Core.Context.LockerModule.IsLocked("club_locker"));
            Assert.False(game.Core.Context.LockerModule.IsLocked("aggressive_locker"));
            Assert.Equal(EventState.Passed, game.LevelState("reutlingen_1"));
            // The 200 includes the 100 granted directly; the other 100 follow the nested win.
            Assert.Equal(100 + 50 + 50, game.State.Ingame);
            Assert.Equal(3 + 7, game.State.Real);
            Assert.Equal(1, game.State.DailyRewardIdx);
            var rerolled = game.State.QuestState.Where(q => game.Defs.QuestsById[q.Id].QuestClass == QuestClass.Battle).ToList();
            Assert.Equal(battleQuests.Count, rerolled.Count);
            Assert.All(rerolled, q => Assert.DoesNotContain(q.Id, battleQuests));
            // Rerolled quests are stamped four hours before the game time, in ticks.
            Assert.All(rerolled, q => Assert.Equal(game.Time.AddHours(-4).Ticks, q.Timestamp));
        }
    }
}
