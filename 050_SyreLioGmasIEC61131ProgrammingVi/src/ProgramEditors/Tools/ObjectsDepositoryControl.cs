/*
 * Lists the objects-depositary tool kinds and declares an owner that exposes its
 * ObjectsDepositaryControl.
 */
using System.Windows.Controls;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public enum ObjectsDepositaryToolType
    {
        FunctionBlocks,
        Enums,
        Graphics,
        Spylist
    }

    public interface IObjectsDepositaryOwner
    {
        ObjectsDepositaryControl ObjectsDepositary { get; }
    }
}
