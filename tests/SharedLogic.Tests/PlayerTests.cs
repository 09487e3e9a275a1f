/*
 * Drives the player-facing modules by sending commands to a fresh game, then reads the results
 * back from game state and module queries. The areas covered are identity and social account ids,
 * country registration, the one-time social link reward, daily rewards, tutorial flags and the
 * notification queue. Two helpers build the daily-reward setup and the claim command, so several
 * tests share one starting point and move the clock forward between claims.
 */
using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class PlayerTests
    {
        [Fact]
        public void IdentityAndSocialAccounts()
        {
            var game = new Game();
            var identity = game.Core.Context.PlayerIdentity;

            game.Send(new Command { CommandSetGender = new CommandSetGender { Gender = PlayerChar.Woman } });
            // Registering with SetHomeCountry set is expected to also set the banner to the same
            // country code, as the banner assertion below checks.
            game.Send(new Command { CommandRegistration = new CommandRegistration { Name = "Alex", Country = "ita", SetHomeCountry = true } });
            game.Send(new Command { CommandFacebookLogin = new CommandFacebookLogin { FacebookId = "fb_alex" } });
            game.Send(new Command { CommandPlayGamesLogin = new CommandPlayGamesLogin { PlayGamesUserId = "pg_alex" } });
            game.Send(new Command { CommandGameCenterLogin = new CommandGameCenterLogin { GameCenterUserId = "gc_alex" } });
            game.Send(new Command { CommandOverrideUserId = new CommandOverrideUserId { NewId = 42 } });
            game.Send(new Command { CommandSetMenuVisited = new CommandSetMenuVisited { MenuId = "Club" } });
            game.Send(new Command { CommandSetItemSpotted = new CommandSetItemSpotted { ItemId = "epee_10" } });
            game.Send(new Command { CommandSetTierUnlockSequence = new CommandSetTierUnlockSequence { IsSequenceActive = true } });
            // The registration date is expected to equal the game clock's ticks at the moment this
            // command is sent, because the final assertion compares it with game.Time.Ticks.
            game.Send(new Command { CommandPlayerRegistrationDate = new CommandPlayerRegistrationDate() });

            Assert.Equal(PlayerChar.Woman, game.Core.Context.Queries.Gender);
            Assert.Equal("Alex", identity.PlayerName);
            Assert.Equal("ita", identity.HomeCountry);
            Assert.Equal("ita", game.State.Banner);
            Assert.Equal("fb_alex", game.State.FacebookId);
            Assert.Equal("pg_alex", game.State.PlayGamesId);
            Assert.Equal("gc_alex", game.State.GameCenterId);
            Assert.Equal(42, game.Core.Context.Queries.UserId);
            Assert.True(identity.IsMenuVisited("Club"));
            Assert.True(identity.IsItemSpotted("epee_10"));
            Assert.True(game.Core.Context.Queries.IsUnlockTierSequenceActive());
            Assert.Equal(game.Time.Ticks, game.Core.Context.PlayerStatisticsModule.DateRegistration);
        }

        [Fact]
        public void EveryCountryCanBeRegisteredWithItsFlag()
        {
            // Uses a new game for each country in the loaded definitions, so one registration
            // can't carry over into the next.
            foreach (var country in Game.LoadDefinitions().Countries)
            {
                var game = new Game();

                game.Send(new Command { CommandRegistration = new CommandRegistration { Country = country.Id, SetHomeCountry = true } });

                Assert.Equal(country.Id, game.State.HomeCountry);
                Assert.Equal(country.Id, game.State.Banner);
            }
        }

        [Fact]
        public void OnlyTheFirstFacebookLinkPays()
        {
            var game = new Game();

            // Two links with different ids are sent. The real balance is expected at 3 + 5, which
            // means only one link reward is paid, while the stored id follows the latest link.
            game.Send(new Command { CommandFacebookLogin = new CommandFacebookLogin { FacebookId = "fb_1" } });
            game.Send(new Command { CommandFacebookLogin = new CommandFacebookLogin { FacebookId = "fb_2" } });

            Assert.Equal(3 + 5, game.State.Real);
            Assert.True(game.Core.Context.TutorialModule.IsStepPassed(TutorialFlags.FBaasFake));
            Assert.Equal("fb_2", game.State.FacebookId);
        }

        /// <summary>A player who picked a gender (the first reward stamp) and opened Customization.</summary>
        private static Game DailyRewardGame()
        {
            var game = new Game();
            game.Send(new Command { CommandSetGender = new CommandSetGender { Gender = PlayerChar.Man } });
            game.Send(new Command { CommandSetMenuVisited = new CommandSetMenuVisited { MenuId = "Customization" } });
            // Moving the clock 24 hours past the setup commands makes the first daily claim due,
            // which DailyRewards checks before claiming.
            game.Time = game.Time.AddHours(24);
            return game;
        }

        private static Command Claim()
        {
            return new Command { CommandClaimDailyReward = new CommandClaimDailyReward() };
        }

        [Fact]
        public void DailyRewards()
        {
            var game = DailyRewardGame();
            var daily = game.Core.Context.DailyRewardsModule;

            Assert.True(daily.IsDailyRewardTime(game.Time.Ticks));
            // One claim pays 50 in-game money and moves the current reward day from 1 to 2.
            game.Send(Claim());

            Assert.Equal(50, game.State.Ingame);
            Assert.Equal(2, daily.GetCurrentDay());
        }

        [Fact]
        public void ADailyRewardWaits24HoursAfterTheLastOneAndForTheTierUnlockSequence()
        {
            var game = DailyRewardGame();
            var daily = game.Core.Context.DailyRewardsModule;
            game.Send(Claim());

            // A claim 23 hours after the previous one is ignored and the balance stays at 50. One
            // more hour reaches 24 hours, so the next claim pays the day-two reward of 100.
            game.Time = game.Time.AddHours(23);
            game.Send(Claim());
            Assert.Equal(50, game.State.Ingame);

            game.Time = game.Time.AddHours(1);
            game.Send(Claim());
            Assert.Equal(50 + 100, game.State.Ingame);

            // Another 24 hours would make a claim due, but turning on the tier unlock sequence
            // holds the reward time back.
            game.Time = game.Time.AddHours(24);
            game.Send(new Command { CommandSetTierUnlockSequence = new CommandSetTierUnlockSequence { IsSequenceActive = true } });
            Assert.False(daily.IsDailyRewardTime(game.Time.Ticks));
        }

        [Fact]
        public void TutorialProgress()
        {
            var game = new Game();
            var tutorial = game.Core.Context.TutorialModule;

            game.Send(new Command { CommandTutorInfoPassed = new CommandTutorInfoPassed { Flag = TutorialFlags.IntroPassed } });
            // Five of the six action flags are learned here, so IsAllActionLearned stays false
            // until PickAttack is added below. Adding PickAttack also completes the
            // open-all-actions achievement once.
            foreach (var flag in new[] { TutorialActionFlags.Step, TutorialActionFlags.Sidle, TutorialActionFlags.Billet, TutorialActionFlags.Bezpr, TutorialActionFlags.CounterAttack })
                game.Send(new Command { CommandActionLearned = new CommandActionLearned { Flag = flag } });

            Assert.True(tutorial.IsStepPassed(TutorialFlags.IntroPassed));
            Assert.False(tutorial.IsStepPassed(TutorialFlags.FBaasFake));
            Assert.True(tutorial.IsActionLearned(BattleActionType.Bezpr));
            Assert.False(tutorial.IsActionLearned(BattleActionType.PickAttack));
            Assert.False(tutorial.IsAllActionLearned);

            game.Send(new Command { CommandActionLearned = new CommandActionLearned { Flag = TutorialActionFlags.PickAttack } });
            Assert.True(tutorial.IsAllActionLearned);
            Assert.Equal(1, game.Quest("achievement_quest_open_all_actions").Completed);
        }

        [Fact]
        public void Notifications()
        {
            var game = new Game();
            var notifications = game.Core.Context.NotificationModule;
            foreach (var caption in new[] { "first", "second" })
                game.Send(new Command { CommandAddNewNotification = new NotificationContainer { CommandMessgeBoxNotification = new CommandMessgeBoxNotification { Caption = caption } } });

            // Removing index 0 drops the first notification added, which leaves "second" as the
            // current one and the only one in the list.
            game.Send(new Command { CommandRemoveNotificationToIndex = new CommandRemoveNotificationToIndex { index = 0 } });

            Assert.Equal("second", notifications.GetNotification().CommandMessgeBoxNotification.Caption);
            Assert.Single(notifications.GetNotifications());
        }

        [Fact]
        public void TheNotificationListIsClearedWhenMoreThanTenRemain()
        {
            var game = new Game();
            // Twelve notifications are added, and one removal at index 0 leaves eleven. Because
            // that is more than ten, the whole list is expected to be cleared and GetNotification
            // to return null.
            for (var i = 0; i < 12; i++)
                game.Send(new Command { CommandAddNewNotification = new NotificationContainer() });

            game.Send(new Command { CommandRemoveNotificationToIndex = new CommandRemoveNotificationToIndex { index = 0 } });

            Assert.Empty(game.State.ActiveNotifications);
            Assert.Null(game.Core.Context.NotificationModule.GetNotification());
        }
    }
}
