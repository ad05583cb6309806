using SyreLio.Core.Base;
using SyreLio.Target.Model;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// An axis or a group that the rows of a path simulation table move, as listed in the table's
    /// axes and shown in its recorder tabs. Target is null for an axis that has no target of its
    /// own.
    /// </summary>
    public class AxisElement : ObservableObject
    {
        private string _name;
        private bool _isGroup;
        private TargetModel _target;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public bool IsGroup
        {
            get
            {
                return _isGroup;
            }
            set
            {
                if (_isGroup != value)
                {
                    _isGroup = value;
                    RaisePropertyChanged("IsGroup");
                }
            }
        }

        public TargetModel Target
        {
            get
            {
                return _target;
            }
            set
            {
                if (_target != value)
                {
                    _target = value;
                    RaisePropertyChanged("Target");
                }
            }
        }
    }

    /// <summary>
    /// An axis element of a path simulation: a group header in ACS or MCS mode, or a member axis
    /// of a group, which knows its group and its place in it.
    /// </summary>
    public class PathSimulAxisElement : AxisElement
    {
        public bool IsMCS
        {
            get; set;
        }

        public string GroupName
        {
            get; set;
        }

        public int IndexInGroup
        {
            get; set;
        }
    }
}
