/*
 * Serializable weapon data that adds a model, an order string, and crit and evasion chances to
 * CustomizationDef.
 */
using System;
using DraviBex.SharedLogic.Defs;

namespace DraviBex.SharedLogic.Defs {
    [Serializable]
    public class WeaponDef: CustomizationDef
    {
        public string Model;
        public string Order;
        public float CritChance;
        public float EvasionChance;
    }
}
