using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class CampaignTests
    {
        [Fact]
        public void ReplacingASecondTierEventActivatesExactlyOneRandomEventAndWeighsItsType()
        {
            var game = new Game();
            game.Fight("reutlingen_boss", EloRatingGameResult.Win);
            Assert.Equal(new[] { "chateaux_1" }, game.ActiveLevels(CampaignTier.Chateaux));

            game.Send(new Command { CommandReplacePveEvent = new CommandReplacePveEvent { CurrentLevel = "chateaux_1" } });

            var active = game.ActiveLevels(CampaignTier.Chateaux);
            Assert.Single(active);
            Assert.NotEqual("chateaux_1", active[0]);
            var weight = Assert.Single(game.State.CampaignEventWeights);
            Assert.Equal(game.Defs.LevelDefsById[active[0]].EventType, weight.EventType);
        }
    }
}
