/*
 * Extension predicates that set which screens a campaign event type shows: every type may skip its
 * intro, and only ContestPracticePlay has no loading screen or start-battle screen.
 */
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Utils
{
  public static class CommonUtils
  {
    public static bool CanSkipIntro(this CampaignEventType eventType)
    {
      return true;
    }

    public static bool HasLoadingScreen(this CampaignEventType eventType)
    {
      return eventType != CampaignEventType.ContestPracticePlay;
    }

    public static bool HasStartBattleScreen(this CampaignEventType eventType)
    {
      return eventType != CampaignEventType.ContestPracticePlay;
    }
  }
}
