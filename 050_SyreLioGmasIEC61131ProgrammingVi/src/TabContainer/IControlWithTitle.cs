/*
 * Contract for a control whose title can be read and set.
 */
using System.Windows;

namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    public interface IControlWithTitle
    {
        string Title { get; set; }
    }
}
