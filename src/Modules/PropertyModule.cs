/*
 * Keeps what the player owns (State.OwnedProperty) and sells each property once for the prices of
 * its definition. An empty property id counts as owned, so items without a property are free.
 */
using System;
using System.Linq;

namespace DraviBex.SharedLogic.Modules
{
    public class PropertyModule
    {
        private readonly SharedLogicCore _sharedLogicCore;

        /// <summary>
        /// Raised after a purchase with the property id and whether Real was paid for it.
        /// </summary>
        public Action<string, bool> OnBuyProperty = (propertyId, paidWithReal) => { };
        public Action<string> OnGotProperty = propertyId => { };

        public PropertyModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        public bool IsPropertyOwned(string propertyId)
        {
            return string.IsNullOrEmpty(propertyId) || _sharedLogicCore.State.OwnedProperty.Contains(propertyId);
        }

        internal void SetPropertyAsOwned(string propertyId)
        {
            if (IsPropertyOwned(propertyId))
                return;
            _sharedLogicCore.State.OwnedProperty.Add(propertyId);
            OnGotProperty(propertyId);
        }

        internal void BuyProperty(string propertyId)
        {
            var propertyDef = _sharedLogicCore.Defs.PropertyDefs.FirstOrDefault(x => x.Id == propertyId);
            if (propertyDef == null)
            {
                throw new Exception("Property " + propertyId + " doesn't exist in defs");
            }
            if (IsPropertyOwned(propertyId))
            {
                throw new Exception("Property " + propertyId + " is already owned");
            }
            var money = _sharedLogicCore.Context.MoneyModule;
            if (money.Ingame < propertyDef.PriceIngame || money.Real < propertyDef.PriceReal || money.TowerMoney < propertyDef.PriceTower)
            {
                throw new Exception("Not enough money to buy property " + propertyId);
            }
            money.SpendIngame(propertyDef.PriceIngame);
            money.SpendReal(propertyDef.PriceReal);
            money.SpendTowerMoney(propertyDef.PriceTower);
            SetPropertyAsOwned(propertyId);
            OnBuyProperty(propertyId, propertyDef.PriceReal > 0);
        }
    }
}
