/*
 * Seeds a save at version 0 with leftover data, sends the state-version command once and checks
 * that the migration brings it to version 6. The checks cover currencies, owned items, level and
 * campaign progress, quests, lockers, club missions, notifications, the tutorial flag and
 * customization parts.
 */
using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class MigrationTests
    {
        [Fact]
        public void SaveMigration()
        {
            // The setup lambda edits the starting state before any command runs. It sets version 0
            // and 90 experience, adds a quest, a property and a locker that the migration is
            // expected to drop, and marks every level as passed.
            var game = new Game(s =>
            {
                s.Version = 0;
                s.Experience = 90;
                s.QuestState.Clear();
                s.QuestState.Add(new QuestState { Id = "locker_quest60" });
                s.OwnedProperty.Add("banner_pirate");
                s.UnlockedLockers.Add("club_locker");
                s.Levels.ForEach(level => level.EventState = EventState.Passed);
            });

            game.Send(new Command { CommandProcessStateVersion = new CommandProcessStateVersion() });

            var state = game.State;
            Assert.Equal(6, state.Version);
            Assert.Equal(3 + 25, state.Real);
            Assert.Empty(state.OwnedProperty);
            // Although every level was saved as passed, test1 is expected to become the current
            // active level again and the only active one in its tier.
            Assert.Equal(EventState.CurrentActive, game.LevelState("test1"));
            Assert.Equal(new[] { "test1" }, game.ActiveLevels(CampaignTier.Reutlingen));
            Assert.Null(game.Quest("locker_quest60"));
            Assert.Equal(3, game.Quest("achievement_finish_event_1").Completed);
            Assert.Equal(1, game.Quest("achievement_quest_event").Completed);
            Assert.NotNull(game.Quest("achievement_reach_city_3"));
            Assert.NotNull(game.Quest("quest_event_1"));
            // The old club locker is gone and only mk_first_tower is expected in the unlocked
            // list.
            Assert.Equal(new[] { "mk_first_tower" }, state.UnlockedLockers);
            Assert.Equal("mission_a", Assert.Single(state.ClubMissionStates).Id);
            Assert.Equal("new_campaign_caption", Assert.Single(state.ActiveNotifications).CommandMessgeBoxNotification.Caption);
            Assert.True(game.Core.Context.TutorialModule.IsStepPassed(TutorialFlags.IntroPassed));
            Assert.Equal(new[] { CustomizationPart.Head, CustomizationPart.Body, CustomizationPart.Legs }, state.Customization.Select(x => x.Part));
        }
    }
}
