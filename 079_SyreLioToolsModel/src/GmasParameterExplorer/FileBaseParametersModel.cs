/*
 * Base for parameter models loaded from a file. It records the file name with change notification
 * and marks the model as file-sourced, with the given GMAS flag.
 */
using System.Xml.Serialization;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public class FileBaseParametersModel : ParametersModel
	{
		private string _fileName;
		public string FileName
		{
			get
			{
				return this._fileName;
			}
			set
			{
				this._fileName = value;
				this.OnPropertyChanged("FileName");
			}
		}
		public FileBaseParametersModel(string fileName, bool isGmas)
		{
			this.FileName = fileName;
			this.IsGmasTarget = isGmas;
			this.IsFromFile = true;
		}
	}
}
