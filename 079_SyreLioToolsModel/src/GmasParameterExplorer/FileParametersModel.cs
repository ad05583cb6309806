/*
 * Parameter model for one device read from a file, holding its personality path, device type, GMAS
 * container, drive parameter values and network identity.
 */
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Target.Model;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public class FileParametersModel : FileBaseParametersModel
	{
		public string PersonalityPath
		{
			get;
			set;
		}
		public DeviceType DeviceType
		{
			get;
			set;
		}
		public GMASParametersContainer GMASParametersContainer
		{
			get;
			set;
		}
		public GMASParametersContainerWrraper GMASParametersContainerW
		{
			get;
			set;
		}
		public Dictionary<string, string> DriveParametersValue
		{
			get;
			set;
		}
		public string ParentName
		{
			get;
			set;
		}
		public string NetworkID
		{
			get;
			set;
		}
		public string NetworkType
		{
			get;
			set;
		}
		public bool IsDefualt
		{
			get;
			set;
		}
		/// <summary>
		/// True while the file's values were changed and not saved yet.
		/// </summary>
		public bool Edited
		{
			get;
			set;
		}
		public FileParametersModel(string fileName, bool isGmas) : base(fileName, isGmas)
		{
			// The delegate reads the GMASParametersContainer property each time it is called, so a
			// container assigned after construction is still seen through the wrapper.
			this.GMASParametersContainerW = new GMASParametersContainerWrraper
			{
				GetParametersContainer = (() => this.GMASParametersContainer)
			};
		}
	}
}
