/*
 * Holds a version string for saving, together with a delegate that yields a GMAS parameters
 * container on demand.
 */
using SyreLio.Target.Model;
using System;
using System.Xml.Serialization;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public class GMASParametersContainerWrraper
	{
		public string VersionToSave
		{
			get;
			set;
		}
		public Func<GMASParametersContainer> GetParametersContainer
		{
			get;
			set;
		}
	}
}
