/*
 * Tests the command pipeline of SharedLogicCore: the new-player state, strict serial-number
 * ordering, the JSON and byte snapshots and the state control hash. Commands here carry explicit
 * serial numbers and go straight to ApplyCommands or Process instead of Game.Send, so gaps and
 * repeats can be produced on purpose. The hash tests compare cores built from separate states that
 * should serialize to the same bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogicBase;
using Newtonsoft.Json;
using Xunit;

namespace SharedLogic.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Each applied flag is appended to StatisticFlags, which makes the order in which commands
        /// were applied visible.
        /// </summary>
        private static Command Flag(int serialNumber, int flag)
        {
            return new Command { SerialNumber = serialNumber, CommandSetStatisticFlag = new CommandSetStatisticFlag { Flag = flag } };
        }

        [Fact]
        public void NewPlayer()
        {
            var game = new Game();
            var state = game.State;

            Assert.All(state.OpenedActions, action => Assert.True(action.IsActivated));
            Assert.Equal(new[] { BattleActionType.Step, BattleActionType.Sidle, BattleActionType.CounterAttack }, state.OpenedActions.Select(x => x.Type));
            Assert.Equal(EventState.Passed, game.LevelState("test1"));
            // A new player has test1 passed and all four Reutlingen levels active at once.
            Assert.Equal(new[] { "reutlingen_1", "reutlingen_2", "reutlingen_3", "reutlingen_boss" }, game.ActiveLevels(CampaignTier.Reutlingen));
            Assert.Equal(5, game.Core.Context.Energy.GetCurrentAmount(game.Time));
            Assert.Equal(3, game.Core.Context.MkEnergy.GetCurrentAmount(game.Time));
            Assert.Contains(state.QuestState, q => q.Id == "battle_win_2");
            Assert.Equal(1, game.Quest("quest_event_force").Completed);
            Assert.Equal("mission_a", Assert.Single(state.ClubMissionStates).Id);
            Assert.Equal("classic_1", game.Core.Context.StyleModule.CurrentStyle);
            Assert.Equal("fie", game.Core.Context.Queries.Banner);
            Assert.Equal(6, state.Version);
        }

        [Fact]
        public void ApplyCommandsInOrder()
        {
            var game = new Game();

            game.Core.ApplyCommands(new List<object> { Flag(1, 10), Flag(2, 20), Flag(3, 30) });

            Assert.Equal(3, game.Core.CommandSerialNumber);
            Assert.Equal(new[] { 10, 20, 30 }, game.State.StatisticFlags);
        }

        [Fact]
        public void OldCommandsAreSkippedAndLostOrDisorderedOnesThrow()
        {
            var game = new Game();
            game.Core.ApplyCommands(new List<object> { Flag(1, 10), Flag(2, 20) });

            // Repeating serial 2 is skipped without an error and leaves the flags as they were.
            game.Core.ApplyCommands(new List<object> { Flag(2, 99) });
            Assert.Equal(new[] { 10, 20 }, game.State.StatisticFlags);

            // With the serial at 2, command 4 leaves a gap and is reported as lost.
            var lost = Assert.Throws<SharedLogicException>(() => game.Core.Process(Flag(4, 40)));
            Assert.Equal(SharedLogicException.SharedLogicExceptionType.COMMANDS_LOSE_EXCEPTION, lost.Type);

            // Command 3 is applied before 5 is found out of order, so the serial ends at 3 and the
            // packet is not rolled back.
            var disordered = Assert.Throws<SharedLogicException>(() => game.Core.ApplyCommands(new List<object> { Flag(3, 30), Flag(5, 50) }));
            Assert.Equal(SharedLogicException.SharedLogicExceptionType.WRONG_COMMANDS_EXCEPTION, disordered.Type);
            Assert.Equal(3, game.Core.CommandSerialNumber);
        }

        [Fact]
        public void ACommandWithoutSubCommandThrows()
        {
            var game = new Game();

            // Serial 1 is in order, so the exception comes from the missing sub-command, not from
            // ordering.
            Assert.Throws<InvalidOperationException>(() => game.Core.Process(new Command { SerialNumber = 1 }));
        }

        [Fact]
        public void StateSnapshotAndSync()
        {
            var game = new Game();
            game.Send(new Command { CommandRegistration = new CommandRegistration { Name = "Alex" } });

            var fromJson = JsonConvert.DeserializeObject<SportsmanState>(game.Core.StateInJson());
            // SerializedState holds the state as UTF-8 JSON, as this deserialization shows.
            var fromBytes = JsonConvert.DeserializeObject<SportsmanState>(System.Text.Encoding.UTF8.GetString(game.Core.SerializedState));
            Assert.Equal("Alex", fromJson.Name);
            Assert.Equal(1, fromBytes.CommandSerialNumber);
            Assert.Equal("Alex", game.Core.Context.Queries.PlayerName);

            // A client and the server rebuilt from the same bytes agree on the hash.
            var copy = new SharedLogicCore(FencingSerializer.Clone(game.State), game.Defs);
            Assert.Equal(game.Core.GetStateControlHash(), copy.GetStateControlHash());
        }

        [Fact]
        public void ControlHashIgnoresUserIdAndSerialNumberAndIsStableBetweenRuns()
        {
            var first = new Game(userId: 1);
            // The second player differs only in user id and serial number, both of which the hash
            // must leave out.
            var second = new Game(s => s.CommandSerialNumber = 5, userId: 2);

            var hash = first.Core.GetStateControlHash();
            Assert.Equal(hash, second.Core.GetStateControlHash());
            Assert.Equal(2, second.State.UserId);
            Assert.Equal(5, second.State.CommandSerialNumber);
            // Pinned value for a new player on the shipped definitions: a hash that changed from one
            // process to the next would break it. Changing the definitions changes it too.
            Assert.Equal(PinnedNewPlayerHash, hash);

            // Send replaces the serial 0 with the next number, so the added flag is what changes
            // the hash.
            first.Send(Flag(0, 1));
            Assert.NotEqual(hash, first.Core.GetStateControlHash());
        }

        private const int PinnedNewPlayerHash = 138861862;
    }
}
