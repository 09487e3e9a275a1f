/*
 * Checks the energy pools: spending, refilling over time, buying a full pool and the banner perk
 * that raises the maximum. Most tests seed the Tokens locker through the prepare hook, because
 * until it opens spending costs nothing. Time moves only when a test assigns Game.Time, and the
 * read methods take the moment to look at as an argument, so one state can be queried at several
 * points in time.
 */
using System;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class EnergyTests
    {
        private static Game GameWithTokens()
        {
            return new Game(s => s.UnlockedLockers.Add("Tokens"));
        }

        private static Command Spend(EnergyType type, int amount)
        {
            return new Command { CommandEnergySpend = new CommandEnergySpend { EnergyType = type, Amount = amount } };
        }

        private static Command BuyFull(EnergyType type)
        {
            return new Command { CommandEnergyBuyFull = new CommandEnergyBuyFull { EnergyType = type } };
        }

        [Fact]
        public void EnergyPools()
        {
            var game = GameWithTokens();
            var energy = game.Core.Context.Energy;

            // Stamina starts full at 5; after spending 2 it lacks two points, and at ten minutes a
            // point it is full again in 20 minutes.
            game.Send(Spend(EnergyType.Stamina, 2));
            game.Send(Spend(EnergyType.PvpStamina, 5));
            game.Send(new Command { CommandGetEnergy = new CommandGetEnergy { EnergyType = EnergyType.PvpStamina, Amount = 1 } });

            Assert.Equal(3, energy.GetCurrentAmount(game.Time));
            Assert.Equal(1, game.Core.Context.PVPEnergy.GetCurrentAmount(game.Time));
            // One minute after the spend, 9 of the 10 minutes to the next point remain.
            Assert.Equal("09:00", energy.TimeToRefillText(game.Time.AddMinutes(1)));
            Assert.Equal(TimeSpan.FromMinutes(20), energy.TimeToFullTank(game.Time));
            Assert.Equal(TimeSpan.FromMinutes(5), energy.TimeToFullTank(game.Time.AddMinutes(15)));
            Assert.Equal(TimeSpan.Zero, energy.TimeToFullTank(game.Time.AddMinutes(20)));

            // Resetting the spent timestamp five minutes later restarts the interval, so a full 10
            // minutes show again.
            game.Time = game.Time.AddMinutes(5);
            game.Send(new Command { CommandResetEnergySpentTimestamp = new CommandResetEnergySpentTimestamp() });
            Assert.Equal("10:00", energy.TimeToRefillText(game.Time));
        }

        [Fact]
        public void EnergyRefillsOnePointPerIntervalAndKeepsPartialProgress()
        {
            var game = GameWithTokens();
            var energy = game.Core.Context.Energy;
            game.Send(Spend(EnergyType.Stamina, 4));

            game.Time = game.Time.AddSeconds(1500);
            // With 1 point left, 1500 s is two full 600 s intervals plus 300 s, giving 3 points.
            Assert.Equal(3, energy.GetCurrentAmount(game.Time));
            game.Send(Spend(EnergyType.Stamina, 1));

            Assert.Equal(2, energy.GetCurrentAmount(game.Time));
            // The spend keeps the 300 s already run: the next point comes in 300 s, and 1200 s
            // more bring the pool from 2 to its maximum of 5.
            Assert.Equal(TimeSpan.FromSeconds(300), energy.SpanToNextRefill(game.Time));
            Assert.Equal(5, energy.GetCurrentAmount(game.Time.AddSeconds(300 + 1200)));
        }

        [Fact]
        public void SpendingIsFreeWhileTokensIsLockedAndThrowsPastTheAmountAfterItOpens()
        {
            var game = new Game();
            var energy = game.Core.Context.Energy;

            // While Tokens is locked, spending 5 leaves the pool full.
            game.Send(Spend(EnergyType.Stamina, 5));
            Assert.Equal(5, energy.GetCurrentAmount(game.Time));

            // The win opens Tokens; after that spending takes effect, and overspending throws
            // without changing the pool.
            game.Fight("reutlingen_1", EloRatingGameResult.Win);
            game.Send(Spend(EnergyType.Stamina, 4));
            Assert.Equal(1, energy.GetCurrentAmount(game.Time));

            Assert.Throws<Exception>(() => game.Send(Spend(EnergyType.Stamina, 2)));
            Assert.Equal(1, energy.GetCurrentAmount(game.Time));
        }

        [Fact]
        public void EnergyMaxPerkOfTheBannerRaisesTheMaximum()
        {
            var game = GameWithTokens();
            game.State.OwnedProperty.Add("banner_azzurra");

            // The banner's perk raises the maximum from 5 to 10, and the pool reads full at once.
            game.Send(new Command { CommandSetBanner = new CommandSetBanner { BannerId = "banner_azzurra" } });

            Assert.Equal(10, game.Core.Context.Energy.MaxEnergy);
            Assert.Equal(10, game.Core.Context.Energy.GetCurrentAmount(game.Time));
        }

        [Fact]
        public void BuyingAFullPoolNeedsTheRefillCostAndTellsWhenBoughtRealWasSpent()
        {
            var game = GameWithTokens();
            var energy = game.Core.Context.Energy;
            var inappBuys = 0;
            energy.OnBuyEnergyWithInapp += type => inappBuys++;
            game.Send(Spend(EnergyType.Stamina, 5));

            // With only 3 Real the purchase is refused silently: no exception, and the pool stays
            // empty.
            game.Send(BuyFull(EnergyType.Stamina));
            Assert.Equal(0, energy.GetCurrentAmount(game.Time));
            Assert.Equal(3, game.State.Real);

            game.Send(new Command { CommandUnlockAll = new CommandUnlockAll { realAmount = 10 } });
            // From 13 Real the refill leaves 3, so a full pool costs 10.
            game.Send(BuyFull(EnergyType.Stamina));
            Assert.Equal(5, energy.GetCurrentAmount(game.Time));
            Assert.Equal(3, game.State.Real);
            Assert.Equal(0, inappBuys);

            // The pack makes Real 43 after the next 10-Real refill, and this time the refill
            // raises the in-app event once.
            game.Send(new Command { CommandBuyMoney = new CommandBuyMoney { PacketId = "pack_real" } });
            game.Send(Spend(EnergyType.Stamina, 5));
            game.Send(BuyFull(EnergyType.Stamina));
            Assert.Equal(1, inappBuys);
            Assert.Equal(43, game.State.Real);
            Assert.Equal(43, game.State.RealInapp);
        }
    }
}
