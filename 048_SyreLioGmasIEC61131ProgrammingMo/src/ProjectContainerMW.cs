using System;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// A project container that also exposes the attached project's middleware (runtime) handles.
    /// With no project attached, reads return 0 and writes are dropped.
    /// </summary>
    public class ProjectContainerMW : ProjectContainer
    {
        public ProjectContainerMW(string name, ProjectModel project) : base(name, project)
        {
        }

        public UInt32 MiddlewareClient
        {
            get { return Project != null ? Project.MiddlewareClient : 0; }
            set
            {
                if (Project == null)
                    return;
                Project.MiddlewareClient = value;
                OnPropertyChanged("MiddlewareClient");
            }
        }

        public UInt32 MiddlewareProject
        {
            get { return Project != null ? Project.MiddlewareProject : 0; }
            set
            {
                if (Project == null)
                    return;
                Project.MiddlewareProject = value;
                OnPropertyChanged("MiddlewareProject");
            }
        }
    }
}
