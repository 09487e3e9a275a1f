/*
 * Checks buying money packs and properties through commands. Balances are read from MoneyModule
 * and game state, and purchases are recorded by an OnBuyProperty handler attached first. Some
 * tests fix the in-game balance with the unlock-all command or set tower money directly, then
 * check that a failed purchase throws and leaves balances and owned items unchanged.
 */
using System;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class ShopTests
    {
        private static Command Buy(string propertyId)
        {
            return new Command { CommandBuyProperty = new CommandBuyProperty { PropertyId = propertyId } };
        }

        [Fact]
        public void ShopAndWallet()
        {
            var game = new Game();
            var bought = new System.Collections.Generic.List<string>();
            // The handler records each purchase as its id and whether real money paid for it. The
            // last assertion checks these records in order.
            game.Core.Context.PropertyModule.OnBuyProperty += (id, withReal) => bought.Add(id + ":" + withReal);

            game.Send(new Command { CommandBuyMoney = new CommandBuyMoney { PacketId = "pack_ingame" } });
            game.Send(new Command { CommandBuyMoney = new CommandBuyMoney { PacketId = "pack_real" } });
            game.Send(Buy("epee_10"));
            game.Send(Buy("banner_azzurra"));
            game.Send(new Command { CommandSetColor = new CommandSetColor { ColorPropertyId = "color_red" } });

            var money = game.Core.Context.MoneyModule;
            // The in-game pack gives 500 and the sword costs 75. The real pack adds 50 and the
            // banner costs 5, and RealInapp is expected at 48. Setting the color adds color_red to
            // owned property without a purchase event.
            Assert.Equal(500 - 75, money.Ingame);
            Assert.Equal(3 + 50 - 5, money.Real);
            Assert.Equal(48, game.State.RealInapp);
            Assert.Equal(new[] { "epee_10", "banner_azzurra", "color_red" }, game.State.OwnedProperty);
            Assert.Equal(new[] { "epee_10:False", "banner_azzurra:True" }, bought);
        }

        [Fact]
        public void BuyingWithTooLittleMoneyChangesNothing()
        {
            var game = new Game();
            game.Send(new Command { CommandUnlockAll = new CommandUnlockAll { ingameAmount = 74 } });

            // With 74 in-game money, one short of the sword's 75, both purchases throw and no
            // balance or owned item changes.
            Assert.Throws<Exception>(() => game.Send(Buy("epee_10")));
            Assert.Throws<Exception>(() => game.Send(Buy("banner_azzurra")));

            Assert.Equal(74, game.State.Ingame);
            Assert.Equal(3, game.State.Real);
            Assert.Empty(game.State.OwnedProperty);
        }

        [Fact]
        public void BuyingAnOwnedPropertyAgainFailsAndChangesNothing()
        {
            var game = new Game();
            game.Send(new Command { CommandUnlockAll = new CommandUnlockAll { ingameAmount = 150 } });
            game.Send(Buy("epee_10"));

            // The repeat purchase throws and the balance stays at 150 − 75 = 75.
            Assert.Throws<Exception>(() => game.Send(Buy("epee_10")));

            Assert.Equal(75, game.State.Ingame);
            Assert.Equal(new[] { "epee_10" }, game.State.OwnedProperty);
        }

        [Fact]
        public void TowerMoneyPaysTowerPrices()
        {
            var game = new Game();
            game.State.TowerMoney = 60;

            // The tower-priced sabre takes 50 of the 60 tower money, which leaves 10. An unknown
            // pack id throws.
            game.Send(Buy("sabre_20"));

            Assert.Equal(10, game.Core.Context.MoneyModule.TowerMoney);
            Assert.True(game.Core.Context.PropertyModule.IsPropertyOwned("sabre_20"));
            Assert.Throws<Exception>(() => game.Send(new Command { CommandBuyMoney = new CommandBuyMoney { PacketId = "no_such_packet" } }));
        }
    }
}
