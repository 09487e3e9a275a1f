/*
 * Gives the perk coefficient of the player's current banner for one perk type. It returns null if
 * that banner grants a different perk, so only one perk is active at a time.
 */
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class PerkModule
    {
        private readonly SharedLogicCore _sharedLogicCore;

        public PerkModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        public float? GetPercCoeff(PerkType perk)
        {
            var curBannerDef = _sharedLogicCore.Defs.BannersById[_sharedLogicCore.State.Banner];
            return curBannerDef.PerkType == perk ? curBannerDef.PerkCoeff : (float?) null;
        }
    }
}
