using System;
using SyreLio.Target.Model;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// The part of the tool model that works on the drive-to-project links (DriveUPModel).
    /// </summary>
    public partial class DriveUPtoolModel
    {
        private DriveUPModel _userProgramModel = new DriveUPModel();

        /// <summary>
        /// Which project is linked to which drive, with the compile and load times of each link.
        /// </summary>
        public DriveUPModel UserProgramModel
        {
            get { return _userProgramModel; }
            set { _userProgramModel = value; }
        }

        /// <summary>
        /// True when the project is the one linked to the target.
        /// </summary>
        public bool IsLinked(DriveProjectModel project, TargetModel target)
        {
            if (project == null || target == null || _userProgramModel == null)
                return false;
            DriveProjectRelationshipModel link = _userProgramModel.GetModelByTargetName(target.Name);
            return link != null && link.Project != null && link.Project.ProjectName == project.ProjectName;
        }

        /// <summary>
        /// True when the program last loaded to the active drive is the active project's current
        /// compile: loaded after that compile, and the project not changed since.
        /// </summary>
        public bool CheckDriveProgramCorrespondToSourceCode()
        {
            DriveProjectModel project = ActiveProject;
            if (project == null || ActiveTarget == null || _userProgramModel == null)
                return false;
            DriveProjectRelationshipModel link = _userProgramModel.GetModelByTargetName(ActiveTarget.Name);
            if (link == null || link.Project == null || link.Project.ProjectName != project.ProjectName)
                return false;
            return link.LoadTime >= project.CompilationTime && project.ModificationTime <= project.CompilationTime;
        }

        /// <summary>
        /// Notes on the drive's link when its program was loaded, and from which compile.
        /// </summary>
        private void DownloadFinishedForTarget(TargetModel target)
        {
            if (target == null || _userProgramModel == null)
                return;
            DriveProjectRelationshipModel link = _userProgramModel.GetModelByTargetName(target.Name);
            if (link != null)
            {
                if (ActiveProject != null)
                    link.CompilationTime = ActiveProject.CompilationTime;
                link.LoadTime = DateTime.Now;
            }
        }
    }
}
