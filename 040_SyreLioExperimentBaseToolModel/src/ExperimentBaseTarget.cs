/*
 * Identifies one target taking part in an experiment, together with the group it belongs to and a
 * kinematic name, and notifies bindings when those change. Two instances are equal when they share
 * a parent group and their targets are equal; the kinematic name plays no part in equality.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;


namespace SyreLio.ExperimentBaseTool.Model
{
    public class ExperimentBaseTarget: INotifyPropertyChanged
    {
        private TargetModel target;
        private string parentGroup;
        private string _kinematicName;



        public TargetModel Target
        {
            get { return target; }
            // Raises PropertyChanged on every assignment, even when the same target is set again.
            set
            {
                target = value;
                OnPropertyChanged("Target");
            }
        }

        public string ParentGroup
        {
            get
            {
                return parentGroup;
            }
            // Like Target, always notifies, while KinematicName notifies only on an actual change.
            set
            {
                parentGroup = value;
                OnPropertyChanged("ParentGroup");
            }
        }

        public string KinematicName
        {
            get { return _kinematicName; }
            set
            {
                if (_kinematicName != value)
                {
                    _kinematicName = value;
                    OnPropertyChanged("KinematicName");
                }
            }
        }

        public ExperimentBaseTarget(TargetModel target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Chains to the first constructor, so Target is set through its setter before ParentGroup.
        /// </summary>
        public ExperimentBaseTarget(GMASNetworkTargetModel target, string parentGroup)
            : this(target)
        {
            this.ParentGroup = parentGroup;
        }


        /// <summary>
        /// Occurs when the value of property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Trigger the property change event.
        /// </summary>
        /// <param name="name">The property name.</param>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public override bool Equals(object obj)
        {
            bool result = false;
            if(obj is ExperimentBaseTarget)
            {
                // ParentGroup uses string ==, which compares by value, so two null groups match;
                // Target equality is delegated to the target's own Equals.
                if( ((ExperimentBaseTarget)obj).ParentGroup == parentGroup &&
                    ((ExperimentBaseTarget)obj).Target.Equals(Target) )
                {
                    result = true;
                }
            }
            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
