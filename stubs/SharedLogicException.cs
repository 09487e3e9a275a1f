/*
 * Stand-in for the maker's DraviBex.SharedLogicBase library, which is not available here: the
 * exception the shared logic throws when a packet of commands is out of order or incomplete.
 */
using System;

namespace DraviBex.SharedLogicBase
{
    public class SharedLogicException : Exception
    {
        public enum SharedLogicExceptionType
        {
            WRONG_COMMANDS_EXCEPTION,
            COMMANDS_LOSE_EXCEPTION
        }

        public readonly SharedLogicExceptionType Type;

        public SharedLogicException(SharedLogicExceptionType type, string message) : base(message)
        {
            Type = type;
        }
    }
}
