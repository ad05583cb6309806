/*
 * Wraps a ProjectModel it holds directly and forwards the database client and database project
 * values to it, raising change notifications. With no project, the getters return 0 and the
 * setters do nothing. Assigning Project raises notifications for all three properties.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Elements;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class ProjectContainer : NamedElement, IProjectContainer
    {
        private ProjectModel project;
        public ProjectContainer(string name, ProjectModel project): base(name)
        {
            // The assignment goes through the property setter, so its notifications fire, but no
            // handler can be attached yet during construction.
            this.Project = project;
        }

        /// <summary>
        /// project.Name is read before the base constructor runs, so a null project throws
        /// NullReferenceException.
        /// </summary>
        public ProjectContainer(ProjectModel project): this(project.Name, project) { }

        public UInt32 DatabaseClient
        {
            get
            {
                if (Project != null)
                    return Project.DatabaseClient;
                return 0;
            }
            set
            {
                // Without a project the value is dropped and no notification is raised.
                if (Project == null)
                    return;
                Project.DatabaseClient = value;
                OnPropertyChanged("DatabaseClient");
            }
        }

        public UInt32 DatabaseProject
        {
            get
            {
                if (Project != null)
                    return Project.DatabaseProject;
                return 0;
            }
            set
            {
                if (Project == null)
                    return;
                Project.DatabaseProject = value;
                OnPropertyChanged("DatabaseProject");
            }
        }


        public ProjectModel Project
        {
            get
            {
                return project;
            }
            set
            {
                // There is no equality check, so every assignment raises all three notifications,
                // even when the value is unchanged.
                project = value;
                OnPropertyChanged("Project");
                OnPropertyChanged("DatabaseClient");
                OnPropertyChanged("DatabaseProject");
            }

        }
        #region INotifyPropertyChanged

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
