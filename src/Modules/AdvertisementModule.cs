/*
 * Trades one unit of advertisement energy, spent at the command's timestamp, for one unit of
 * MkEnergy on the core's shared energy states.
 */
using System;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
  public class AdvertisementModule
  {
    private const int AddSpendCount = 1;
    private const int MkEnergyToAdd = 1;

    private readonly SharedLogicCore _sharedLogicCore;

    public AdvertisementModule(SharedLogicCore sharedLogicCore)
    {
      _sharedLogicCore = sharedLogicCore;
    }

    public void SpendAdvertisementForMkEnergy(DateTime timestamp)
    {
      _sharedLogicCore.Context.AdvertisementEnergy.Spend(timestamp, AddSpendCount);
      _sharedLogicCore.Context.MkEnergy.AddEnergy(MkEnergyToAdd);
    }
  }
}
