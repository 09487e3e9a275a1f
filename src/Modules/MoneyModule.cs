/*
 * Keeps the player's wallet on the state: the soft currency (Ingame), the premium currency (Real),
 * the part of Real that was bought in the store (RealInapp) and the tower money. Spending more than
 * there is throws and changes nothing. Earned Real is spent before bought Real, so RealInapp falls
 * only once a payment reaches the bought part.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class MoneyModule
    {
        private readonly SharedLogicCore _sharedLogicCore;

        public MoneyModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        public int Ingame => _sharedLogicCore.State.Ingame;
        public int Real => _sharedLogicCore.State.Real;
        public int TowerMoney => _sharedLogicCore.State.TowerMoney;

        internal void AddIngame(int amount)
        {
            _sharedLogicCore.State.Ingame += amount;
        }

        internal void AddReal(int amount)
        {
            _sharedLogicCore.State.Real += amount;
        }

        internal void AddTowerMoney(int amount)
        {
            _sharedLogicCore.State.TowerMoney += amount;
        }

        internal void SpendIngame(int amount)
        {
            CheckEnough(Ingame, amount, "ingame");
            _sharedLogicCore.State.Ingame -= amount;
        }

        internal void SpendReal(int amount)
        {
            CheckEnough(Real, amount, "real");
            var state = _sharedLogicCore.State;
            state.Real -= amount;
            state.RealInapp = Math.Min(state.RealInapp, state.Real);
        }

        internal void SpendTowerMoney(int amount)
        {
            CheckEnough(TowerMoney, amount, "tower");
            _sharedLogicCore.State.TowerMoney -= amount;
        }

        /// <summary>
        /// Credits a store packet after its purchase; bought Real also counts as RealInapp.
        /// </summary>
        internal void BuyMoneyPacket(string packetId)
        {
            var packet = _sharedLogicCore.Defs.BankCards.FirstOrDefault(x => x.Id == packetId);
            if (packet == null)
            {
                throw new Exception("Money packet " + packetId + " doesn't exist in defs");
            }
            if (packet.MoneyType == MoneyType.Real)
            {
                AddReal(packet.Amount);
                _sharedLogicCore.State.RealInapp += packet.Amount;
            }
            else
            {
                AddIngame(packet.Amount);
            }
        }

        private static void CheckEnough(int balance, int amount, string currency)
        {
            if (balance < amount)
            {
                throw new Exception("Not enough " + currency + " money: " + balance + " < " + amount);
            }
        }
    }
}
