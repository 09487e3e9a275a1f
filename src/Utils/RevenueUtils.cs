/*
 * Applies one RevenueDef reward to the player through the core's modules and state. Both
 * currencies are always added, but the money callback fires only when either amount is positive.
 * The rating is always passed to PvpModule. Property, locker and quest grants happen only for
 * non-empty ids, and each optional callback runs right after its grant. A quest id appends a new
 * QuestState. Non-zero achievement points are added, so negative values subtract.
 */
using System;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Utils
{
  public static class RevenueUtils
  {
    internal static void GiveRevenue(SharedLogicCore _sharedLogicCore, RevenueDef revenue, DateTime dateTime, Action<RevenueDef> OnPropertyOwned = null, Action<RevenueDef> OnLockerUnlocked = null, Action<RevenueDef> OnMoneyReceived = null)
    {
      _sharedLogicCore.Context.MoneyModule.AddIngame(revenue.Ingame);
      _sharedLogicCore.Context.MoneyModule.AddReal(revenue.Real);

      if (revenue.Ingame > 0 || revenue.Real > 0)
      {
        if (OnMoneyReceived != null)
          OnMoneyReceived(revenue);
      }

      _sharedLogicCore.Context.PvpModule.AddTournamentRating(revenue.PRating, dateTime);

      if (!string.IsNullOrEmpty(revenue.PropertyId))
      {
        _sharedLogicCore.Context.PropertyModule.SetPropertyAsOwned(revenue.PropertyId);
        if (OnPropertyOwned != null)
          OnPropertyOwned(revenue);
      }

      if (!string.IsNullOrEmpty(revenue.LockerId))
      {
        _sharedLogicCore.Context.LockerModule.Unlock(revenue.LockerId);
        if (OnLockerUnlocked != null)
          OnLockerUnlocked(revenue);
      }

      if (!string.IsNullOrEmpty(revenue.QuestId))
      {
        _sharedLogicCore.State.QuestState.Add(new QuestState()
        {
          Id = revenue.QuestId,
        });
      }

      if (revenue.AchievementPoints != 0)
      {
        _sharedLogicCore.State.AchievementPoints += revenue.AchievementPoints;
      }
    }
  }
}
