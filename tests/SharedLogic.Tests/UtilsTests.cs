/*
 * Checks the time-span formatting extensions and the per-event-type screen flags against fixed
 * expected values in one xUnit fact.
 */
using System;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogic.Utils;
using Xunit;

namespace SharedLogic.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void TimeAndUiHelpers()
        {
            Assert.Equal("1:02:03", new TimeSpan(1, 2, 3).ToPrettyStringWithSeconds());
            // With zero hours, the hour field is dropped.
            Assert.Equal("02:05", new TimeSpan(0, 2, 5).ToPrettyStringWithSeconds());
            // The expected strings start at the largest nonzero unit and drop seconds whenever
            // hours show, so 2d 3h 4m 5s becomes 2D 03H:04M.
            Assert.Equal("2D 03H:04M", new TimeSpan(2, 3, 4, 5).ToDaysPrettyString());
            Assert.Equal("3H:04M", new TimeSpan(3, 4, 5).ToDaysPrettyString());
            Assert.Equal("4M:05S", new TimeSpan(0, 4, 5).ToDaysPrettyString());
            Assert.Equal("5S", TimeSpan.FromSeconds(5).ToDaysPrettyString());
            // Practice play should show neither the loading screen nor the start-battle screen.
            Assert.False(CampaignEventType.ContestPracticePlay.HasLoadingScreen());
            Assert.False(CampaignEventType.ContestPracticePlay.HasStartBattleScreen());
            Assert.True(CampaignEventType.Regular.HasLoadingScreen());
            Assert.True(CampaignEventType.Regular.CanSkipIntro());
        }
    }
}
