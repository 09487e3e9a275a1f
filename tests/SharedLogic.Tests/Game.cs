/*
 * Sets up one player as a caller would: the shipped definitions, a default state and a core, plus
 * helpers that send numbered commands and read level and quest state back. Send numbers each
 * command from the state's own serial, so tests never track serial numbers, and Fight wraps a
 * fight-result command with default hit counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;
using Newtonsoft.Json;

namespace SharedLogic.Tests
{
    /// <summary>
    /// One player as a caller sets it up: the shipped definitions, a default state and a core that
    /// receives numbered commands.
    /// </summary>
    internal class Game
    {
        public readonly Definitions Defs;
        public readonly SportsmanState State;
        public readonly SharedLogicCore Core;
        /// <summary>
        /// A fixed clock makes timestamps, refills and mission end times repeat between runs; tests
        /// move it by assigning Time.
        /// </summary>
        public DateTime Time = new DateTime(2026, 12, 1, 10, 0, 0);

        public Game(Action<SportsmanState> prepare = null, int userId = 7)
        {
            Defs = LoadDefinitions();
            State = DefaultState.CreateDefaultState(Defs, userId);
            // The prepare hook edits the state before the core is built, so the core sees the
            // edits from the start.
            prepare?.Invoke(State);
            Core = new SharedLogicCore(State, Defs);
        }

        public static Definitions LoadDefinitions()
        {
            // Definitions.json is read from the test output directory, so it has to be copied
            // there with the build.
            var path = Path.Combine(AppContext.BaseDirectory, "Definitions.json");
            var defs = JsonConvert.DeserializeObject<Definitions>(File.ReadAllText(path));
            defs.PopulateOptimizedCollections();
            return defs;
        }

        /// <summary>Sends the command with the next serial number, stamped with Time.</summary>
        public void Send(Command command)
        {
            // Any serial the caller set is overwritten, so a sent command always carries the next
            // number after the state's own.
            command.SerialNumber = State.CommandSerialNumber + 1;
            command.Timestamp = Time.Ticks;
            Core.Process(command);
        }

        /// <summary>
        /// Points equal hits, and the defaults of 5 against 2 make a win that is not flawless.
        /// </summary>
        public void Fight(string levelId, EloRatingGameResult result, int playerHits = 5, int opponentHits = 2, int blocks = 0)
        {
            Send(new Command
            {
                CommandPvpProcessResults = new CommandPvpProcessResults
                {
                    CurrentLevel = levelId, Result = result, PlayerHits = playerHits, PlayerPoints = playerHits,
                    OpponentHits = opponentHits, OpponentPoints = opponentHits, Blocks = blocks
                }
            });
        }

        public EventState LevelState(string levelId)
        {
            // First throws if the id is missing from the state.
            return State.Levels.First(x => x.Id == levelId).EventState;
        }

        public List<string> ActiveLevels(CampaignTier tier)
        {
            return State.Levels.Where(x => x.EventState == EventState.CurrentActive && Defs.LevelDefsById[x.Id].Tier == tier)
                .Select(x => x.Id).ToList();
        }

        public QuestState Quest(string questId)
        {
            // Returns null for a quest missing from the state, unlike LevelState, which throws.
            return State.QuestState.FirstOrDefault(x => x.Id == questId);
        }
    }
}
