using System;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
  public class BannerModule
  {
    private SharedLogicCore _sl;

    /// <summary>
    /// Now Banner is only string property
    /// We can manage him by state.Banner externally
    /// OnChangeBanner exists only for cleanness of api
    /// </summary>
    public Action<string> OnChangeBanner = (s) => {};

    public BannerModule(SharedLogicCore sharedLogicCore)
    {
      _sl = sharedLogicCore;
    }

    internal void SetBanner(string bannerId)
    {
      var defs = _sl.Defs;
      var bannerDef = defs.BannersById[bannerId];
      var propertyId = bannerDef.PropertyId;
      if (!_sl.Context.PropertyModule.IsPropertyOwned(propertyId))
      {
        _sl.Log("Can't set banner - you must own it before");
        return;
      }

      if (bannerDef.IsCountryFlag && bannerDef.Id != _sl.State.Country)
      {
        _sl.Log("Can't set banner - 'state.country' incompatible with 'state.banner'");
        return;
      }

      _sl.State.Banner = bannerId;
      OnChangeBanner(bannerId);
    }
  }
}
