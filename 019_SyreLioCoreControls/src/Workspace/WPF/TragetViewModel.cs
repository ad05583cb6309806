using SyreLio.Core.Base;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Core.Controls.Workspace.WPF
{
    /// <summary>
    /// One drive in a target selection list, with its membership check box.
    /// </summary>
    public class TragetViewModel : ObservableObject
    {
        private readonly TargetModel _target;
        private bool _isInGroup;

        public TragetViewModel(TargetModel target)
        {
            _target = target;
            // Only group-reference targets carry an axis count.
            var reference = target as GMASGroupsReferenceTargetModel;
            NumberAxis = reference != null ? reference.NumberAxis : 0;
        }

        public TargetModel Target
        {
            get { return _target; }
        }

        public string Name
        {
            get { return _target.Name; }
        }

        public int NumberAxis { get; private set; }

        public bool IsInGroup
        {
            get { return _isInGroup; }
            set
            {
                _isInGroup = value;
                RaisePropertyChanged("IsInGroup");
            }
        }
    }
}
