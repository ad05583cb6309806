/*
 * Event data holding two collections of tree nodes, one labelled old and one new, for a
 * data-change notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public class DataChangedEventArgs : EventArgs
	{
		public ObservableCollection<IChildrenContainer> Old
		{
			get;
			set;
		}
		public ObservableCollection<IChildrenContainer> New
		{
			get;
			set;
		}
	}
}
