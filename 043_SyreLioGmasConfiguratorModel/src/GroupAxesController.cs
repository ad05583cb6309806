/*
 * Builds the list of drives that may join a group for a GMAS target and tracks which ones the user
 * ticks. The constructor asks the workspace for the target's drive targets, filters and sorts them
 * by name, and wraps each one in a TragetViewModel row. The IsInGroup flags on those rows are what
 * GetIsInGroup reads, and through it SelectedTarget and IsEnabledBtnOk. Each row picks its status
 * icon from its target's bus error flag and PLC status bits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Logging;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Base;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.GmasConfigurator.Model
{
    public class GroupAxesViewModel : ObservableObject
    {
        private GMASGroupAxesCollection _groupDrives;
        public GroupAxesViewModel(string gmasTargetName, string selectedTargetName)
        {
            var targets = new TargetModelsCollection();
            Targets = new ObservableCollection<TragetViewModel>();
            // The collection is filled through the ref argument, so only targets returned by this
            // call can reach the list.
            MainModel.Instance.Workspace.Targets.GetMaestroDriveTargets(gmasTargetName, ref targets);

            var names = new List<string>();
            foreach (var t in targets)
            {
                // Analog in/out (IO) nodes, virtual drives and the target being edited are left out
                // of the list.
                if (t.TargetType != TargetType.DriveIOGMASNetwork
                    && !(t is GMASNetworkTargetModel axis && axis.IsVirtualDrive) && !t.Name.Equals(selectedTargetName))
                    names.Add(t.Name);
            }

            // Names are sorted with the default string comparer. Each name is then matched back to
            // the first target that bears it, so Targets ends up in name order.
            names.Sort();
            foreach (var n in names)
            {
                foreach (var t in targets)
                {
                    if (t.Name.Equals(n))
                    {
                        var targetViewModel = new TragetViewModel(t);

                        Targets.Add(targetViewModel);
                        break;
                    }
                    
                }
            }

            // With a single candidate there is nothing to choose, so that row is preselected and
            // marked as in the group.
            if (Targets.Count == 1)
            {
                SelectedTarget = Targets[0];
                Targets[0].IsInGroup = true;
            }
        }

        private ObservableCollection<TragetViewModel> _targets;
        public ObservableCollection<TragetViewModel> Targets
        {
            get { return _targets; }
            protected set
            {
                _targets = value;
                RaisePropertyChanged("Targets");
            }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// A new list is built on every read, in the same name order as Targets; adding to or
        /// removing from it does not change Targets.
        /// </summary>
        public List<TargetModel> TargetModels
        {
            get
            {
                var models = new List<TargetModel>();
                foreach (var t in Targets)
                {
                    models.Add(t.Target);
                }
                return models;
            }
        }

        private TragetViewModel _selectedTarget;
        public TragetViewModel SelectedTarget
        {
            get { return _selectedTarget; }
            set
            {
                _selectedTarget = value;
                RaisePropertyChanged("SelectedTarget");
                // Changing the selection re-evaluates whether OK may be enabled, which raises
                // IsEnabledBtnOk's change notice.
                IsEnabledBtnOk = GetIsInGroup();
            }
        }

        private bool _isEnabledBtnOk;
        /// <summary>
        /// The getter recomputes from the rows on every read. The setter ignores its argument,
        /// stores the recomputed value and raises the change notice.
        /// </summary>
        public bool IsEnabledBtnOk
        {
            get
            {
                return GetIsInGroup();
            }
            set
            {
                _isEnabledBtnOk = GetIsInGroup() ;
                RaisePropertyChanged("IsEnabledBtnOk");
            }
        }

        /// <summary>
        /// Linear search of the group drives by name; returns null when no drive has the row's
        /// name.
        /// </summary>
        public TargetModel GetGroupReference(TragetViewModel t)
        {
            foreach (var v in _groupDrives.Values)
            {
                if (v.Name == t.Name)
                {
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true as soon as any row is ticked; an empty Targets gives false.
        /// </summary>
        public bool GetIsInGroup()
        {
            foreach (var v in Targets)
            {
                if (v.IsInGroup) return true;

            }
            return false;
        }
    }

    public class TragetViewModel : ObservableObject
    {
        /// <summary>
        /// Only group reference targets carry an axis count. For any other target, NumberAxis keeps
        /// its default of 0.
        /// </summary>
        public TargetModel Target
        {
            get { return _target; }
            private set
            {
                _target = value;
                if (_target is GMASGroupsReferenceTargetModel)
                {
                    NumberAxis = ((GMASGroupsReferenceTargetModel) _target).NumberAxis;
                }
            }
        }

        public TragetViewModel()
        {
            NumberAxis = 0;
        }

        public TragetViewModel(TargetModel t)
        {
            Target = t;
        }

        public string Name { get { return Target.Name; } }

        /// <summary>
        /// The resource path is built from the string form of the index that GetImageIndex returns.
        /// </summary>
        public string NameImage
        {
            get { return "/SyreLio.Core.Controls;component/Resources/" + GetImageIndex() + ".png"; }
        }

        public TargetType TargetType { get { return _target.TargetType; } }

        private bool _isInGroup;
        public bool IsInGroup {get { return _isInGroup; } set
        {
            _isInGroup = value;
            RaisePropertyChanged("IsInGroup");
        }}

        private int _numberAxis;
        public int NumberAxis
        {
            get { return _numberAxis; }
            set
            {
                _numberAxis = value;
                RaisePropertyChanged("NumberAxis");
            }
        }

        /// <summary>
        /// The order of the checks matters: bus error first, then idle, then warning. A status of
        /// 1536 has both 512 and 1024 set and still shows idle; 1024 alone shows the warning icon;
        /// 1 shows active. A target that is not a GMAS network target gets the error icon.
        /// </summary>
        private string GetImageIndex()
        {
            var targetSubMaestro = this._target as GMASNetworkTargetModel;
            if (targetSubMaestro != null)
            {
                if (targetSubMaestro.BusError)
                    return TreeImageIndices.StatusError.ToString();

                ulong status = targetSubMaestro.CurrentStatus.PLCStatus;
                if (status == 0 || (status & 512u) != 0)
                    return TreeImageIndices.StatusIdle.ToString();

                if ((status & 1024u) != 0)
                    return TreeImageIndices.StatusErrorWarning.ToString();
                return TreeImageIndices.StatusActive.ToString();
            }
            return TreeImageIndices.StatusError.ToString();
        }

        TargetModel _target;
    }
}
