/*
 * Exposes database client, database project and project values by forwarding them to an
 * IProjectContainer held only through a weak reference, and raises change notifications when they
 * are set. While that target is unset or has been collected, the getters return 0 or null and the
 * setters do nothing. Assigning POU raises notifications for itself and for all three forwarded
 * properties, because they are all read through it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using SyreLio.Core.Base.Elements;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class POUContainer : NamedElement, IPOUContainer
    {
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Needed although private")]
        private WeakReference weakRefPou;
        public POUContainer(string name, IProjectContainer pou) : base(name)
        {
            POU = pou;
        }

        #region INotifyPropertyChanged

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, no notification is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public UInt32 DatabaseClient
        {
            get
            {
                if (POU != null)
                    return POU.DatabaseClient;
                return 0;

            }

            set
            {
                if (POU == null)
                    return;
                POU.DatabaseClient = value;
                // The notification is raised only after a real forward, so a setter call with no
                // target raises nothing.
                OnPropertyChanged("DatabaseClient");
            }
        }

        public UInt32 DatabaseProject
        {
            get
            {
                if (POU != null)
                    return POU.DatabaseProject;
                return 0;
            }
            set
            {
                if (POU == null)
                    return;
                POU.DatabaseProject = value;
                OnPropertyChanged("DatabaseProject");

            }
        }

        public ProjectModel Project
        {
            get
            {
                if (POU == null)
                    return null;
                return POU.Project;
            }
            set
            {
                if (POU == null)
                    return;
                POU.Project = value;
                OnPropertyChanged("Project");
                // DatabaseClient and DatabaseProject are read through the same target as Project,
                // so listeners are told to reread them too.
                OnPropertyChanged("DatabaseClient");
                OnPropertyChanged("DatabaseProject");

            }
        }


        public IProjectContainer POU
        {
            get
            {
                // A cleared reference and a collected target both yield null here.
                if (weakRefPou == null || !weakRefPou.IsAlive)
                    return null;
                return weakRefPou.Target as IProjectContainer;
            }
            set
            {

                // A null value clears the reference instead of wrapping null.
                weakRefPou = (value == null) ? null : new WeakReference(value);
                OnPropertyChanged("POU");
                OnPropertyChanged("Project");
                OnPropertyChanged("DatabaseClient");
                OnPropertyChanged("DatabaseProject");
            }
        }



    }

}
