/*
 * Drives the campaign through fight-result commands sent with Game.Fight and checks level states,
 * currencies, skill points, lockers and tier progression. Each test starts from the default new
 * player, sometimes edited through the prepare hook before the core is built, so the expected
 * numbers depend on the shipped Definitions.json. Game.LevelState and Game.ActiveLevels read the
 * raw state, while CampaignModule and the other modules on Core.Context give the derived view.
 */
using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class CampaignTests
    {
        [Fact]
        public void CampaignBattles()
        {
            var game = new Game();
            var campaign = game.Core.Context.CampaignModule;

            // The win is followed by the commands sent after a battle: the played event type, a
            // received message event and the end of the new-level animation.
            game.Fight("reutlingen_1", EloRatingGameResult.Win);
            game.Send(new Command { CommandSetEventTypePlayed = new CommandSetEventTypePlayed { CurrentLevel = "reutlingen_2" } });
            game.Send(new Command { CommandMessageEventReceived = new CommandMessageEventReceived { MessageEventId = "msg_first_win" } });
            game.Send(new Command { CommandNewLevelAnimationPassed = new CommandNewLevelAnimationPassed() });

            Assert.Equal(EventState.Passed, game.LevelState("reutlingen_1"));
            Assert.Equal(50 + 20, game.State.Ingame); // the win and the daily quest it completed
            // Reutlingen_1 yields 10 skill points, against 15 per win on reutlingen_2 in a later
            // test.
            Assert.Equal(10, game.State.DifficultySkillPoints);
            Assert.Equal(100, game.Core.Context.StyleModule.GetStyleGroupExp("classic"));
            Assert.True(game.Core.Context.Queries.IsEventTypePlayed(CampaignEventType.Sabre));
            Assert.True(campaign.IsMessageEventReceived("msg_first_win"));
            Assert.False(campaign.IsNewEventUnlocked);
            Assert.Equal(CampaignTier.Reutlingen, campaign.GetCurrentTierDef().Tier);
            // The boss fight is already available in the first tier before any boss is beaten.
            Assert.True(campaign.IsBossFightAvailable);
        }

        [Fact]
        public void ABossWinOpensTheNextTierAndAWinThereOpensTheNextEvent()
        {
            var game = new Game();
            var campaign = game.Core.Context.CampaignModule;

            // A boss win moves the current tier on, starts the unlock sequence and leaves only the
            // first level of the new tier active, with its boss waiting.
            game.Fight("reutlingen_boss", EloRatingGameResult.Win);

            Assert.Equal(CampaignTier.Chateaux, campaign.GetCurrentTierDef().Tier);
            Assert.True(game.State.IsUnlockTierSequenceActive);
            Assert.Equal(new[] { "chateaux_1" }, game.ActiveLevels(CampaignTier.Chateaux));
            Assert.Equal(EventState.WaitForUnlock, game.LevelState("chateaux_boss"));
            Assert.Equal(1, game.State.TierFightStatistics.TryBossWin);

            game.Fight("chateaux_1", EloRatingGameResult.Win);

            Assert.Equal(EventState.Passed, game.LevelState("chateaux_1"));
            // Levels of the new tier open one at a time: winning chateaux_1 makes chateaux_2 the
            // active one.
            Assert.Equal(EventState.CurrentActive, game.LevelState("chateaux_2"));
        }

        [Fact]
        public void NoBossFightIsAvailableInATierWhoseLevelsHaveNoSavedStateYet()
        {
            // Only the boss level is edited, before the core exists, so the tier counts as
            // Chateaux without the boss-win path having run.
            var game = new Game(s => s.Levels.First(x => x.Id == "reutlingen_boss").EventState = EventState.Passed);
            var campaign = game.Core.Context.CampaignModule;

            Assert.Equal(CampaignTier.Chateaux, campaign.GetCurrentTierDef().Tier);
            Assert.False(campaign.IsBossFightAvailable);
        }

        [Fact]
        public void ATierOfThePlayersHomeCountryIsShownInAnotherCountryUnderItsOwnName()
        {
            var game = new Game();
            var campaign = game.Core.Context.CampaignModule;
            var chateaux = campaign.GetTierDefByTier(CampaignTier.Chateaux);

            // With fra set as home country, the Chateaux tier reports ita as its country and keeps
            // Chateaux as its name.
            game.Send(new Command { CommandRegistration = new CommandRegistration { Country = "fra", SetHomeCountry = true } });

            Assert.Equal("ita", campaign.GetCurrentCountry(chateaux).Id);
            Assert.Equal("Chateaux", campaign.GetCurrentTierName(chateaux));
        }

        [Fact]
        public void WinningAMissionLevelOpensItsLocker()
        {
            var game = new Game();
            var lockers = game.Core.Context.LockerModule;
            Assert.True(lockers.IsLocked("Tokens"));

            // A loss does not open Tokens; only the win below does, while Never_Unlock stays
            // closed.
            game.Fight("reutlingen_1", EloRatingGameResult.Loss);
            Assert.True(lockers.IsLocked("Tokens"));

            game.Fight("reutlingen_1", EloRatingGameResult.Win);
            Assert.False(lockers.IsLocked("Tokens"));
            Assert.True(lockers.IsLocked("Never_Unlock"));
        }

        [Fact]
        public void LossDrawReplayAndFlawlessWinChangeTheRevenue()
        {
            // Removing daily_win_1 keeps quest rewards out of the amounts; in the first test such
            // a quest added 20 to a win.
            var game = new Game(s => s.QuestState.RemoveAll(q => q.Id == "daily_win_1"));
            // Returns the Ingame gained by one fight on reutlingen_2; opponentHits defaults to 2,
            // so only an explicit 0 is a flawless win.
            int Earned(EloRatingGameResult result, int opponentHits = 2)
            {
                var before = game.State.Ingame;
                game.Fight("reutlingen_2", result, opponentHits: opponentHits);
                return game.State.Ingame - before;
            }

            Assert.Equal(10, Earned(EloRatingGameResult.Loss));
            Assert.Equal(25, Earned(EloRatingGameResult.Draw));
            Assert.Equal(60, Earned(EloRatingGameResult.Win, opponentHits: 0));
            // This win replays a level already won above and pays 25, against 60 for the flawless
            // first win.
            Assert.Equal(25, Earned(EloRatingGameResult.Win));
        }

        [Fact]
        public void ALostBossFightPaysNoReal()
        {
            var game = new Game();
            var real = game.State.Real;

            // The loss leaves Real as it was, while Ingame becomes 20.
            game.Fight("reutlingen_boss", EloRatingGameResult.Loss);

            Assert.Equal(real, game.State.Real);
            Assert.Equal(20, game.State.Ingame);
        }

        [Fact]
        public void AFinalDuelPaysButCountsNoStatistics()
        {
            var game = new Game();

            // The Ingame is paid, but every counter a campaign win feeds (PVE battles, style
            // experience, skill points) stays at 0.
            game.Fight("final_duel", EloRatingGameResult.Win, opponentHits: 0);

            Assert.Equal(200 + 20, game.State.Ingame);
            Assert.Equal(0, game.State.WinStatistics.TotalPVEBattles);
            Assert.Equal(0, game.Core.Context.StyleModule.GetStyleGroupExp("classic"));
            Assert.Equal(0, game.State.DifficultySkillPoints);
        }

        [Fact]
        public void PveSkillPointsFollowTheEventTypeAndStayWithinRange()
        {
            var game = new Game();

            // A loss leaves the points at 0; each win on reutlingen_2 adds 15.
            game.Fight("reutlingen_2", EloRatingGameResult.Loss);
            Assert.Equal(0, game.State.DifficultySkillPoints);
            game.Fight("reutlingen_2", EloRatingGameResult.Win);
            Assert.Equal(15, game.State.DifficultySkillPoints);
            game.Fight("reutlingen_2", EloRatingGameResult.Win);
            // 30 points reach the next skill level, which starts at 30 + 1.5 × 6.
            Assert.Equal(1, game.Core.Context.PlayerSkillModule.CurrentPveSkillLevel);
            Assert.Equal(39, game.State.DifficultySkillPoints);
            Assert.Equal("Reutlingen_1", game.Core.Context.PlayerSkillModule.GetPveAiBehaviorBySkill(game.Defs.AiSettingsDefs[0]).Id);
        }

        [Fact]
        public void ResettingACampaignStepLocksItsEventsButTest1()
        {
            var game = new Game();

            // Resetting step 0 of Reutlingen leaves test1, passed for a new player, as the tier's
            // only active level.
            game.Send(new Command { CommandResetCampaignStep = new CommandResetCampaignStep { Tier = CampaignTier.Reutlingen, Step = 0 } });

            Assert.Equal(EventState.CurrentActive, game.LevelState("test1"));
            Assert.Equal(new[] { "test1" }, game.ActiveLevels(CampaignTier.Reutlingen));
        }

        [Fact]
        public void ReplacingASecondTierEventActivatesExactlyOneRandomEventAndWeighsItsType()
        {
            var game = new Game();
            // The boss win first puts Chateaux in play with chateaux_1 as its single active level.
            game.Fight("reutlingen_boss", EloRatingGameResult.Win);
            Assert.Equal(new[] { "chateaux_1" }, game.ActiveLevels(CampaignTier.Chateaux));

            game.Send(new Command { CommandReplacePveEvent = new CommandReplacePveEvent { CurrentLevel = "chateaux_1" } });

            var active = game.ActiveLevels(CampaignTier.Chateaux);
            Assert.Single(active);
            Assert.NotEqual("chateaux_1", active[0]);
            // Exactly one weight is stored, for the event type of the level that came in, and the
            // new level keeps the replaced id as OldId.
            var weight = Assert.Single(game.State.CampaignEventWeights);
            Assert.Equal(game.Defs.LevelDefsById[active[0]].EventType, weight.EventType);
            Assert.Equal("chateaux_1", game.State.Levels.First(x => x.Id == active[0]).OldId);
        }

        [Fact]
        public void RefreshingReplacesTheEventsOfTheCurrentTierWithDistinctTypesAndClearingForgetsTheOldIds()
        {
            var game = new Game();
            game.Fight("reutlingen_boss", EloRatingGameResult.Win);

            game.Send(new Command { CommandRefreshCampaignEvents = new CommandRefreshCampaignEvents() });

            var active = game.ActiveLevels(CampaignTier.Chateaux);
            Assert.DoesNotContain("chateaux_1", active);
            Assert.NotEmpty(active);
            // Equal counts before and after Distinct prove that no two refreshed active levels
            // share an event type.
            Assert.Equal(active.Count, active.Select(id => game.Defs.LevelDefsById[id].EventType).Distinct().Count());
            Assert.All(active, id => Assert.NotNull(game.State.Levels.First(x => x.Id == id).OldId));

            // Clearing drops every OldId in the state, not only those of the refreshed tier.
            game.Send(new Command { CommandClearOldLevelId = new CommandClearOldLevelId() });
            Assert.All(game.State.Levels, level => Assert.Null(level.OldId));
        }
    }
}
