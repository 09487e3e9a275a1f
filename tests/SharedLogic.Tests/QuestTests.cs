/*
 * Checks how quest and achievement progress moves from commands and simulated fights into game
 * state. This covers counters, completion, revenue payout, daily removal, achievement chains and
 * the pool that replaces battle quests. Some tests edit the loaded definitions through Defs before
 * acting, so the changed quest type or class applies to the fights that follow. Quests are looked
 * up by id with Quest, which the tests expect to return null once a quest has left the state.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class QuestTests
    {
        [Fact]
        public void QuestsAndAchievements()
        {
            var game = new Game();

            // Raising the counter by 3 lets the completion command succeed. Taking the revenue
            // then leaves 5 real and counts 10 achievement points.
            game.Send(new Command { CommandIncreaseQuestCompletedNumber = new CommandIncreaseQuestCompletedNumber { QuestId = "achievement_quest_event", Increment = 3 } });
            game.Send(new Command { CommandCompleteQuest = new CommandCompleteQuest { QuestId = "achievement_quest_event" } });
            game.Send(new Command { CommandGetQuestRevenue = new CommandGetQuestRevenue { QuestId = "achievement_quest_event" } });

            var quest = game.Quest("achievement_quest_event");
            Assert.True(quest.CompleteRegistred);
            Assert.True(quest.RevenueUsed);
            Assert.Equal(5, game.State.Real);
            Assert.Equal(10, game.Core.Context.Queries.AchievementPoints);
        }

        [Fact]
        public void BattleAndClubCommandsCompleteTheirAchievements()
        {
            var game = new Game();

            // Each command reports one kind of battle or club event. The loop below expects all
            // seven listed achievements to be registered as complete, with the club-friends
            // achievement counted once and a single PvP quest left.
            game.Send(new Command { CommandQuestRegisterBattleAction = new CommandQuestRegisterBattleAction { LevelId = "pvp_arena", ActionType = BattleActionType.CounterAttack, IsFirst = true } });
            game.Send(new Command { CommandRegisterBlock = new CommandRegisterBlock { LevelId = "pvp_arena", CountOfBlocks = 5 } });
            game.Send(new Command { CommandRegisterSuperFastAttack = new CommandRegisterSuperFastAttack { Counter = 3 } });
            game.Send(new Command { CommandCompleteQuestUseFocus = new CommandCompleteQuestUseFocus { CounterOfUseFocus = 3 } });
            game.Send(new Command { CommandRegisterQuestNonStopAttack = new CommandRegisterQuestNonStopAttack() });
            game.Send(new Command { CommandInviteFriendToClub = new CommandInviteFriendToClub() });
            game.Send(new Command { CommandCheckClubFriendsCount = new CommandCheckClubFriendsCount { FriendCount = 3 } });

            foreach (var id in new[] { "use_action", "first_use_action", "block_actions", "fast_attacks", "focus_attacks", "non_stop_attack", "join_club" })
                Assert.True(game.Quest("achievement_" + id).CompleteRegistred, id);
            Assert.Equal(1, game.Quest("achievement_friends_in_club").Completed);
            Assert.Equal("common_pvp_win_3", Assert.Single(game.Core.Context.Queries.PvpQuestStates).Id);
        }

        [Fact]
        public void ACounterThatPassesTheAmountCompletesTheQuest()
        {
            var game = new Game();

            // Seven blocks is more than the achievement needs, and it still completes, so the
            // target does not have to be matched exactly.
            game.Send(new Command { CommandRegisterBlock = new CommandRegisterBlock { LevelId = "pvp_arena", CountOfBlocks = 7 } });

            Assert.True(game.Quest("achievement_block_actions").CompleteRegistred);
        }

        [Fact]
        public void ADailyQuestIsRemovedOnCompletionAndTheQuestsAfterItStillCount()
        {
            var game = new Game();
            // Here the finish-event achievement becomes a win-type quest, and two achievements
            // become daily, so completing them removes them.
            game.Defs.QuestsById["achievement_finish_event_1"].QuestType = QuestType.Win;
            game.Defs.QuestsById["achievement_non_stop_attack"].QuestClass = QuestClass.Daily;
            game.Defs.QuestsById["achievement_focus_attacks"].QuestClass = QuestClass.Daily;

            game.Fight("reutlingen_1", EloRatingGameResult.Win);
            game.Send(new Command { CommandRegisterQuestNonStopAttack = new CommandRegisterQuestNonStopAttack() });
            game.Send(new Command { CommandCompleteQuestUseFocus = new CommandCompleteQuestUseFocus { CounterOfUseFocus = 3 } });

            // The win completes daily_win_1, which is removed, and the win-type achievement, which
            // stays registered as complete. The two achievements turned daily disappear once they
            // complete.
            Assert.Null(game.Quest("daily_win_1"));
            Assert.True(game.Quest("achievement_finish_event_1").CompleteRegistred);
            Assert.Null(game.Quest("achievement_non_stop_attack"));
            Assert.Null(game.Quest("achievement_focus_attacks"));
        }

        [Fact]
        public void CompletingAQuestThatIsNotDoneThrows()
        {
            var game = new Game();

            // battle_win_2 has no progress yet, so completing it throws and its completion flag
            // stays unset.
            Assert.Throws<Exception>(() => game.Send(new Command { CommandCompleteQuest = new CommandCompleteQuest { QuestId = "battle_win_2" } }));
            Assert.False(game.Quest("battle_win_2").CompleteRegistred);
        }

        [Fact]
        public void BattleQuestsProgressInPvpOnlyAndADailyQuestIsRemovedWithItsRevenue()
        {
            var game = new Game();

            // A campaign win does not advance the PvP battle quest. It does complete and remove
            // the daily win quest, and the expected 50 + 20 in-game money includes that quest's
            // revenue.
            game.Fight("reutlingen_2", EloRatingGameResult.Win);

            Assert.Equal(0, game.Quest("battle_win_2").Completed);
            Assert.Null(game.Quest("daily_win_1"));
            Assert.Equal(50 + 20, game.State.Ingame);
        }

        [Fact]
        public void ACompletedBattleQuestIsReplacedByASpareOneThatWaitsOutItsCooldown()
        {
            var game = new Game();
            // The slot index is saved so the replacement can be read from the same position once
            // battle_win_2 is gone.
            var index = game.State.QuestState.FindIndex(q => q.Id == "battle_win_2");

            game.Fight("pvp_arena", EloRatingGameResult.Win);
            game.Fight("pvp_arena", EloRatingGameResult.Win);

            var replacement = game.State.QuestState[index];
            Assert.Null(game.Quest("battle_win_2"));
            Assert.Contains(replacement.Id, new[] { "battle_win_3", "battle_no_def" });
            // The replacement is stamped with the current time. A win right away with zero
            // opponent hits does not count toward it, but a win four hours later does.
            Assert.Equal(game.Time.Ticks, replacement.Timestamp);

            game.Fight("pvp_arena", EloRatingGameResult.Win, opponentHits: 0);
            Assert.Equal(0, replacement.Completed);

            game.Time = game.Time.AddHours(4);
            game.Fight("pvp_arena", EloRatingGameResult.Win);
            Assert.Equal(1, replacement.Completed);
        }

        [Fact]
        public void AQuestRevenueIsPaidOnceAndTheNextAchievementOfTheChainTakesTheRestAndCompletesByItsOwnAmount()
        {
            var game = new Game();
            // The campaign win and the increment give 1 + 3 = 4 completions. Taking the revenue
            // pays 5 real and removes the quest, and the next achievement in the chain starts at
            // 3, which already completes it. A second claim for the removed quest throws.
            game.Fight("reutlingen_1", EloRatingGameResult.Win);
            game.Send(new Command { CommandIncreaseQuestCompletedNumber = new CommandIncreaseQuestCompletedNumber { QuestId = "achievement_finish_event_1", Increment = 3 } });

            game.Send(new Command { CommandGetQuestRevenue = new CommandGetQuestRevenue { QuestId = "achievement_finish_event_1" } });

            Assert.Equal(5, game.State.Real);
            Assert.Null(game.Quest("achievement_finish_event_1"));
            var next = game.Quest("achievement_finish_event_2");
            Assert.Equal(3, next.Completed);
            Assert.True(next.CompleteRegistred);
            Assert.Throws<Exception>(() => game.Send(new Command { CommandGetQuestRevenue = new CommandGetQuestRevenue { QuestId = "achievement_finish_event_1" } }));
        }

        [Fact]
        public void DeletingABattleQuestRollsASpareBattleQuestInItsPlace()
        {
            var game = new Game();
            // Deleting a battle quest puts another battle-class quest at the same index. It can't
            // be the deleted quest or battle_win_2, and its class is checked against the
            // definitions.
            var index = game.State.QuestState.FindIndex(q => q.Id == "battle_no_hits");

            game.Send(new Command { CommandDeleteQuest = new CommandDeleteQuest { QuestId = "battle_no_hits" } });

            var quest = game.State.QuestState[index];
            Assert.Equal(QuestClass.Battle, game.Defs.QuestsById[quest.Id].QuestClass);
            Assert.DoesNotContain(quest.Id, new[] { "battle_no_hits", "battle_win_2" });
        }
    }
}
