/*
 * Ribbon tab contract exposing a settable tool model with change notification.
 */
#region Imports

using System.ComponentModel;
using SyreLio.Tools.Model;

#endregion

namespace SyreLio.Ribbons.Core.ViewModel
{
	public interface IToolRibbonTab : INotifyPropertyChanged
	{
		IToolModel ToolModel { get; set; }
	}
}
