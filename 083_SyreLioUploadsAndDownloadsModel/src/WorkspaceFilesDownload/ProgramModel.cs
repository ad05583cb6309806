/*
 * Wraps one program file for selection lists and exposes its name with or without the extension.
 * With no file set, the name is "None".
 */
using SyreLio.Common.Interfaces;
using SyreLio.Core.Base;
using SyreLio.Target.Model;
using System.IO;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class ProgramModel : ObservableObject, IProgramModel
    {
        FileInfo _programProp;
        private string _projectPath;

        public ProgramModel()
        {
            ShowFileExtension=false;
        }
        
        public bool ShowFileExtension { get; set; }

        /// <summary>
        /// With ProgramProp set to a file named "pump.prg", this returns "pump" by default and
        /// "pump.prg" when ShowFileExtension is true. UserProgramBase matches earlier selections
        /// against the extensionless form, which is what the default false gives.
        /// </summary>
        public virtual string ProgramName
        {
            get
            {
                if (_programProp != null)
                {
                    if (ShowFileExtension)
                    {
                        return Path.GetFileName(_programProp.Name);
                    }
                    else
                    {
                        return Path.GetFileNameWithoutExtension(_programProp.Name);
                    }
                }
                return "None";
            }
        }

        public FileInfo ProgramProp
        {
            get
            {
                return _programProp;
            }
            set
            {
                // ProgramName is derived from the file, so both notifications are raised on every
                // assignment, even when the same file is set again.
                _programProp = value;
                RaisePropertyChanged("ProgramProp");
                RaisePropertyChanged("ProgramName");
            }
        }

        public string ProjectPath
        {
            get
            {
                return this._projectPath;
            }
        }

        public string GetImageForTarget(TargetModel target)
        {
            return null;
        }

    }
}
