/*
 * Declares a value holder with title, text value, description, tooltip and a read-only flag, plus
 * an enum naming three kinds of auxiliary tab.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Profiles
{
    public interface IValueOwner
    {
        String Title { get; set; }
        String Value { get; set; }
        String Description { get; set; }
        String ToolTip { get; set; }
        bool IsReadOnly { get; set; }
    }
}

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    public enum AuxiliaryTabType
    {
        Variables,
        FunctionBlocks,
        Graphics,
    }
}
