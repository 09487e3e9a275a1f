/*
 * Stand-in for the maker's DraviBex.SharedLogicBase library, which is not available here: the base
 * class of SharedLogicCore. It keeps the state and the definitions, writes log lines to standard
 * error and hashes the serialized state for the state control hash.
 */
using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogicBase
{
    public abstract class SharedLogicAbstract<TState, TDefs, TCommand>
    {
        protected TState _state;

        public readonly TDefs Defs;

        protected SharedLogicAbstract(TState state, TDefs defs)
        {
            _state = state;
            Defs = defs;
        }

        public void Log(string message)
        {
            Console.Error.WriteLine(message);
        }

        public abstract long LeaderboardPoints { get; }

        public abstract void ApplyCommands(List<object> commands);

        public abstract void Process(object commandObject);

        public abstract string StateInJson();

        public abstract int CommandSerialNumber { get; }

        public abstract byte[] SerializedState { get; }

        /// <summary>
        /// 32-bit FNV-1a hash of SerializedState: the same bytes give the same hash in every process.
        /// </summary>
        public virtual int GetStateControlHash()
        {
            uint hash = 2166136261;
            foreach (var b in SerializedState)
            {
                hash = (hash ^ b) * 16777619;
            }
            return unchecked((int)hash);
        }
    }
}
