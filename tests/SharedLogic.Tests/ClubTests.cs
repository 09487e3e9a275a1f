using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class ClubTests
    {
        [Fact]
        public void CompletingAMissionEndsItsFirstPlay()
        {
            var game = new Game();
            Assert.True(game.Core.Context.ClubModule.IsFirstPlay("mission_a"));

            game.Send(new Command { CommandClubCompleteMission = new CommandClubCompleteMission { MissionId = "mission_a" } });

            Assert.False(game.Core.Context.ClubModule.IsFirstPlay("mission_a"));
        }
    }
}
