/*
 * Exercises how a player's look and loadout change through commands: customization parts, banner,
 * weapon, active battle action and style. Results are checked through the modules on Core.Context
 * or the raw state. Every command goes through Game.Send, so serial numbers and timestamps come
 * out in order without the tests tracking them. Ownership is seeded through the Game constructor's
 * prepare hook or earned with a campaign fight, and the assertions show which changes are refused
 * silently and which throw.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.States;
using Xunit;

namespace SharedLogic.Tests
{
    public class AppearanceTests
    {
        /// <summary>
        /// Items are worn here without being in OwnedProperty, and the tests expect the change to
        /// succeed, unlike banners and weapons.
        /// </summary>
        private static Command Wear(CustomizationPart part, string id)
        {
            return new Command { CommandChangeCustomization = new CommandChangeCustomization { Part = part, Id = id } };
        }

        private static Command Banner(string bannerId)
        {
            return new Command { CommandSetBanner = new CommandSetBanner { BannerId = bannerId } };
        }

        [Fact]
        public void AppearanceAndLoadout()
        {
            // The weapon and the banner are owned before the core is built; without them the later
            // sends are refused, as the last test shows.
            var game = new Game(s => s.OwnedProperty.AddRange(new[] { "epee_10", "banner_azzurra" }));

            game.Send(Wear(CustomizationPart.Head, "RussianFlagHelmet_Man"));
            game.Send(Banner("banner_azzurra"));
            game.Send(new Command { CommandChangeWeapon = new CommandChangeWeapon { WeaponId = "epee_10" } });
            game.Send(new Command { CommandSetActionActive = new CommandSetActionActive { ActionType = BattleActionType.PickAttack } });
            game.Send(new Command { CommandSetStyle = new CommandSetStyle { StyleId = "classic_2" } });

            var context = game.Core.Context;
            Assert.Equal("RussianFlagHelmet_Man", context.CustomizationModule.CustomizationByPart(CustomizationPart.Head));
            Assert.Equal("banner_azzurra", game.State.Banner);
            Assert.Equal("epee_10", context.WeaponModule.ActiveWeapon);
            Assert.Equal("classic_2", context.StyleModule.CurrentStyle);
            // PickAttack is gone from the expected list: choosing classic_2 after the action
            // leaves the opened actions as Billet, Sidle, CounterAttack.
            Assert.Equal(new[] { BattleActionType.Billet, BattleActionType.Sidle, BattleActionType.CounterAttack }, game.State.OpenedActions.Select(x => x.Type));
        }

        [Fact]
        public void ANewPlayerWearsADefaultItemOnEveryPart()
        {
            var customization = new Game().Core.Context.CustomizationModule;

            foreach (CustomizationPart part in Enum.GetValues(typeof(CustomizationPart)))
            {
                Assert.NotNull(customization.CustomizationByPart(part));
                Assert.Null(customization.CustomizationColorByPart(part));
            }
        }

        [Fact]
        public void AnActionReplacesTheActiveActionOfItsSlot()
        {
            var game = new Game();

            game.Send(new Command { CommandSetActionActive = new CommandSetActionActive { ActionType = BattleActionType.PickAttack } });

            var active = game.State.OpenedActions.Where(x => x.IsActivated).Select(x => x.Type);
            // PickAttack takes the place of CounterAttack, the third default, while Step and Sidle
            // stay active.
            Assert.Equal(new[] { BattleActionType.Step, BattleActionType.Sidle, BattleActionType.PickAttack }, active);
        }

        [Fact]
        public void AFullSetPaysItsRevenueOnce()
        {
            var game = new Game();

            game.Send(Wear(CustomizationPart.HairStyle, "hero_hair"));
            game.Send(Wear(CustomizationPart.Outfit, "hero_outfit"));
            // A new player starts with 3 Real; the first two pieces of the set pay nothing, and
            // the third adds 5.
            Assert.Equal(3, game.State.Real);
            game.Send(Wear(CustomizationPart.Weapon, "hero_blade"));
            Assert.Equal(3 + 5, game.State.Real);

            // Swapping the weapon away and back completes the set a second time, yet Real stays at
            // 8.
            game.Send(Wear(CustomizationPart.Weapon, "RussianFlagLegs_Man"));
            game.Send(Wear(CustomizationPart.Weapon, "hero_blade"));
            Assert.Equal(3 + 5, game.State.Real);
        }

        [Fact]
        public void BannersWeaponsAndStylesNeedOwnershipAndOpenLockers()
        {
            var game = new Game();

            game.Send(Banner("banner_azzurra"));
            game.Send(Banner("ita"));
            // Both banners are refused without an exception, and the banner stays fie.
            Assert.Equal("fie", game.State.Banner);

            // Assert.Throws matches the exact type, so these refusals must raise Exception itself,
            // not a subclass; the checks below show nothing changed.
            Assert.Throws<Exception>(() => game.Send(new Command { CommandChangeWeapon = new CommandChangeWeapon { WeaponId = "epee_10" } }));
            Assert.Throws<Exception>(() => game.Send(new Command { CommandSetStyle = new CommandSetStyle { StyleId = "aggressive_1" } }));
            Assert.Equal("foil_05", game.State.EquippedWeapon);
            Assert.Equal("classic_1", game.State.CurrentActionsSetId);

            // After the boss win the same style command that threw above succeeds.
            game.Fight("reutlingen_boss", EloRatingGameResult.Win);
            game.Send(new Command { CommandSetStyle = new CommandSetStyle { StyleId = "aggressive_1" } });
            Assert.Equal("aggressive_1", game.State.CurrentActionsSetId);
        }
    }
}
