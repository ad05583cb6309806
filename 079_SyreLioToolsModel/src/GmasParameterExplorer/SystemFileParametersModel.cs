/*
 * System-level file model whose Parameters lazily map each top-level Data item, taken as a
 * SystemParametersExplorerHeader, to its per-device file model.
 */
using System.Collections.Generic;
using System.Linq;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public class SystemFileParametersModel : FileBaseParametersModel
	{
		public IEnumerable<FileParametersModel> Parameters
		{
			get
			{
				return from item in base.Data
				select (item as SystemParametersExplorerHeader).Model;
			}
		}
		public SystemFileParametersModel(string fileName) : base(fileName, false)
		{
			this.IsSystem = true;
		}
	}
}
