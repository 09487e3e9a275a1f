using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Utils
{
  public static class CommonUtils
  {
    public static bool CanSkipIntro(this CampaignEventType _eventType)
    {
      return true;
    }

    public static bool HasLoadingScreen(this CampaignEventType _eventType)
    {
      return _eventType != CampaignEventType.ContestPracticePlay;
    }

    public static bool HasStartBattleScreen(this CampaignEventType _eventType)
    {
      return _eventType != CampaignEventType.ContestPracticePlay;
    }
  }
}
