/*
 * Plays a session through the shared logic the way a game client does: loads the definitions,
 * creates a new player (or reads a saved state), applies the commands of a JSON file one by one
 * and prints the state and its control hash after each.
 *
 * Usage: dotnet run --project examples/Play -- COMMANDS.json [STATE.json]
 */
using System;
using System.Collections.Generic;
using System.IO;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;
using Newtonsoft.Json;

namespace Play
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: Play COMMANDS.json [STATE.json]");
                return 2;
            }
            try
            {
                var defsPath = Path.Combine(AppContext.BaseDirectory, "Definitions.json");
                var defs = JsonConvert.DeserializeObject<Definitions>(File.ReadAllText(defsPath));
                defs.PopulateOptimizedCollections();

                var state = args.Length == 2
                    ? JsonConvert.DeserializeObject<SportsmanState>(File.ReadAllText(args[1]))
                    : DefaultState.CreateDefaultState(defs, 1);
                var core = new SharedLogicCore(state, defs);

                var commands = JsonConvert.DeserializeObject<List<Command>>(File.ReadAllText(args[0]));
                foreach (var command in commands)
                {
                    core.ApplyCommands(new List<object> { command });
                    Console.WriteLine("# after command " + command.SerialNumber);
                    Console.WriteLine(core.StateInJson());
                    Console.WriteLine("# control hash " + core.GetStateControlHash());
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 1;
            }
        }
    }
}
