/*
 * Describes an IEC project by its folder and name, and builds the file names and paths of its
 * compiled images for a target. The target's IsPMAS check picks the extension: .XTI when it holds
 * and .XTM otherwise. The folder-only constructor takes the name from the folder. Equality looks
 * only at the project name, compared through a folder helper, and the operators treat two nulls as
 * equal.
 */
using System;
using System.Diagnostics;
using System.IO;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

using SyreLio.Common.Interfaces;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    [DebuggerDisplay("Name = {ProjectName}")]
    public class IECProjectInfo : IProgramModel
    {
        public IECProjectInfo(string name, string folder)
        {
            ProjectName = name;
            ProjectPath = folder;
        }

        /// <summary>
        /// Takes the last directory segment as the name, so "C:\Work\Pump" gives the name "Pump".
        /// </summary>
        public IECProjectInfo(string folder)
            : this(new DirectoryInfo(folder).Name, folder)
        {
        }

        #region Properties

        public string ProjectPath { get; protected set; }

        public string ProjectName { get; protected set; }

        public string ProgramName
        {
            get { return ProjectName; }
        }

        public string GetImageForTarget(TargetModel target)
        {
            // A missing target or an empty folder yields an empty path.
            if (target == null || string.IsNullOrEmpty(ProjectPath))
            {
                return string.Empty;
            }

            // An IsPMAS target gets the .XTI image and any other target gets the .XTM image.
            return !target.IsPMAS() ? AppliForBigEndian : AppliForLittleEndian;
        }

        public string AppliForLittleEndian
        {
            get
            {
                // The file name is always "APPLI.XTI" whatever the project name, unlike
                // NameForLittleEndian.
                string appliFileDbgName = string.Format("{0}{1}", "APPLI", ".XTI");
                return Path.Combine(ProjectPath, appliFileDbgName);
            }
        }

        public string AppliForBigEndian
        {
            get
            {
                string appliFileDbgName = string.Format("{0}{1}", "APPLI", ".XTM");
                return Path.Combine(ProjectPath, appliFileDbgName);
            }
        }

        public string GetNameForTarget(TargetModel target)
        {
            // Only MaestroTargetModel instances get a name, so another target type yields an empty
            // string even where GetImageForTarget returns a path.
            var maestroTarget = target as MaestroTargetModel;
            if (maestroTarget == null || string.IsNullOrEmpty(ProjectPath))
            {
                return string.Empty;
            }

            return !maestroTarget.IsPMAS() ? NameForBigEndian : NameForLittleEndian;
        }

        public string NameForLittleEndian
        {
            // For example, ProjectName "Pump" gives "Pump.XTI".
            get { return string.Format("{0}{1}", ProjectName, ".XTI"); }
        }

        public string NameForBigEndian
        {
            get { return string.Format("{0}{1}", ProjectName, ".XTM"); }
        }

        public string PathForLittleEndian
        {
            get { return Path.Combine(ProjectPath, NameForLittleEndian); }
        }

        public string PathForBigEndian
        {
            get { return Path.Combine(ProjectPath, NameForBigEndian); }
        }

        #endregion Properties

        #region Override Equality methods

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The runtime types must match exactly, so a subclass instance never equals a base
            // instance.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            var other = (IECProjectInfo)obj;
            // ProjectPath is ignored, so two projects with the same name in different folders
            // count as equal.
            return FileHelper.IsSameFolders(ProjectName, other.ProjectName);
        }

        public override int GetHashCode()
        {
            // A null or empty name hashes to 0.
            return string.IsNullOrEmpty(ProjectName) ? 0 : ProjectName.GetHashCode();
        }

        // Check equality of IECProjectInfo types
        public static bool operator ==(IECProjectInfo objA, IECProjectInfo objB)
        {
            // Object.Equals is used instead of == so the check does not call this operator again.
            if (Object.Equals(objA, null) && Object.Equals(objB, null))
            {
                return true;
            }

            if (Object.Equals(objA, null) || Object.Equals(objB, null))
            {
                return false;
            }

            return objA.Equals(objB);
        }

        // Check inequality of IECProjectInfo types
        public static bool operator !=(IECProjectInfo objA, IECProjectInfo objB)
        {
            return !(objA == objB);
        }

        #endregion Override Equality methods
    }
}
