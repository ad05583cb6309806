/*
 * Pairs a Difference filter value with a display name looked up in resources by key; an unknown
 * key yields a null name.
 */
using SyreLio.Tools.Model.Properties;
using System.Text;
using System.Windows;
namespace SyreLio.Tools.Model
{
	public class FilterType
	{
		public string DisplayName
		{
			get;
			set;
		}
		public Difference DifferenceFilter
		{
			get;
			set;
		}
		public FilterType(string name)
		{
			this.DisplayName = Resources.ResourceManager.GetString(name);
		}
	}
}
