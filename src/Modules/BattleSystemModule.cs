/*
 * Declares an empty battle system class with no members or behavior.
 */
namespace DraviBex.SharedLogic.Modules
{
    public class BattleSystemModule
    {
    }
}
