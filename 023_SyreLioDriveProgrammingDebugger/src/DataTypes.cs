/*
 * Declares an empty internal class with no members.
 */
namespace SyreLio.DriveProgramming.Debugger
{
    class DataTypes
    {
    }
}
