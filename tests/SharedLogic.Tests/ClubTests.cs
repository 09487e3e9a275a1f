/*
 * Checks club missions: starting one with a list of friends, completing it, paying its revenue and
 * refilling the mission slots. Friends are bare SportsmanState objects carrying only a FacebookId,
 * and the win chance depends on which of those ids the club counts. The mission end time follows
 * the command timestamp that Game.Send takes from Game.Time.
 */
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class ClubTests
    {
        private static List<SportsmanState> Friends(params string[] facebookIds)
        {
            return facebookIds.Select(id => new SportsmanState { FacebookId = id }).ToList();
        }

        [Fact]
        public void ClubMissions()
        {
            var game = new Game();
            var club = game.Core.Context.ClubModule;

            game.Send(new Command { CommandClubStartMission = new CommandClubStartMission { MissionId = "mission_a", Friends = Friends("fb_1", "fb_2") } });
            Assert.True(club.GetResult("mission_a"));
            // The end timestamp is in ticks, one hour after the command's timestamp, compared with
            // a tolerance of one millisecond.
            Assert.Equal(game.Time.AddHours(1), new System.DateTime(club.EndTimestamp("mission_a")), System.TimeSpan.FromMilliseconds(1));
            Assert.True(club.HaveMissionsWithFriends());

            game.Send(new Command { CommandClubCompleteMission = new CommandClubCompleteMission { MissionId = "mission_a" } });
            game.Send(new Command { CommandClubGiveRevenue = new CommandClubGiveRevenue { MissionId = "mission_a" } });

            Assert.Equal(3 + 4, game.State.Real); // the seeded draw picks rev_club_real
            // After the revenue is paid the finished mission is gone and mission_b fills the slot.
            Assert.Equal("mission_b", Assert.Single(club.GetMissionsClone()).Id);
            Assert.False(club.IsFirstPlay("mission_a"));
        }

        [Fact]
        public void WinProbabilityCountsHumanFriendsAndStaysBetweenATenthAndOne()
        {
            var club = new Game().Core.Context.ClubModule;

            // No friends give 0, a friend whose id is a level id gives 0.1, one other friend 0.25,
            // and three on mission_a reach the cap of 1.
            Assert.Equal(0f, club.GetWinProbability("mission_b", Friends()));
            Assert.Equal(0.1f, club.GetWinProbability("mission_b", Friends("reutlingen_1")));
            Assert.Equal(0.25f, club.GetWinProbability("mission_b", Friends("fb_1")));
            Assert.Equal(1f, club.GetWinProbability("mission_a", Friends("fb_1", "fb_2", "fb_3")));
        }

        [Fact]
        public void ALostMissionPaysNothingAndOwnedPropertiesLeaveTheRevenueChoice()
        {
            var game = new Game();
            var club = game.Core.Context.ClubModule;
            // Ownership is written straight into the state; the revenue list then offers only the
            // Ingame and Real choices.
            game.State.OwnedProperty.Add("hero_hair");

            Assert.Equal(new[] { "rev_club_ingame", "rev_club_real" }, club.GetPossibleRevenues("mission_a").Select(x => x.RevenueId));

            // With no friends the win chance is 0, so the revenue step pays nothing and Real stays
            // at the starting 3.
            game.Send(new Command { CommandClubStartMission = new CommandClubStartMission { MissionId = "mission_a", Friends = Friends() } });
            game.Send(new Command { CommandClubGiveRevenue = new CommandClubGiveRevenue { MissionId = "mission_a" } });
            Assert.Equal(0, game.State.Ingame);
            Assert.Equal(3, game.State.Real);
        }

        [Fact]
        public void MissionsWithHumanFriendsAreRemovedAndFreeSlotsRefilled()
        {
            var game = new Game();
            game.Send(new Command { CommandClubStartMission = new CommandClubStartMission { MissionId = "mission_a", Friends = Friends("reutlingen_1", "fb_1") } });

            game.Send(new Command { CommandClubRemoveMissionsWithFriends = new CommandClubRemoveMissionsWithFriends() });
            Assert.Empty(game.State.ClubMissionStates);

            // The locker is added directly to the state, outside any command, so the refill has a
            // second slot to fill.
            game.State.UnlockedLockers.Add("club_mission_slot_2");
            game.Send(new Command { CommandClubUpdateAvailableMissions = new CommandClubUpdateAvailableMissions() });
            Assert.Equal(2, game.State.ClubMissionStates.Count);
        }
    }
}
