/*
 * Contract for a host that returns its editor, typed only as object so callers must cast it, and
 * an EditorPanel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using System.Windows.Forms.Integration;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    public interface IComponentHost
    {
        object GetEditor();
        EditorPanel GetPanel();
    }
}
