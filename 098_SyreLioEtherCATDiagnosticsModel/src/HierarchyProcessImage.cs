/*
 * Represents one node of a process-image hierarchy for data binding. It can wrap a process-image
 * variable in Pi and expose that variable's NewValue for editing. The setters of Editable, Pi and
 * NewValue raise PropertyChanged so bound views refresh.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.EtherCATDiagnostics.Model
{
    public class HierarchyProcessImage : INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HierarchyProcessImage));
        private bool _Editable;
        private VariableGallerexPIEx _pi;
        public InOutputTypeEnum InOutType;

        public HierarchyProcessImage()
        {
            // Header reads as an empty string rather than null until it is set.
            Header = string.Empty;
        }

        public string Header { get; set; }

        public string InOutput { get; set; }

        public bool Editable
        {
            get { return _Editable; }
            set
            {
                _Editable = value;
                OnPropertyChanged("Editable");
            }
        }

        public GMASNetworkTargetModel SlaveTargetModel { get; set; }

        public VariableGallerexPIEx Pi
        {
            get { return _pi; }
            set
            {
                _pi = value;
                OnPropertyChanged("Pi");
            }
        }

        public IList Children { get; set; }

        public string NewValue
        {
            // Without a Pi, the getter returns null and the setter does nothing and raises no
            // notification. Replacing Pi raises only "Pi", not "NewValue".
            get { return _pi != null ? _pi.NewValue : null; }
            set
            {
                if (_pi != null)
                {
                    _pi.NewValue = value;
                    OnPropertyChanged("NewValue");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Exceptions thrown by a subscriber are logged and swallowed, so a failing handler
            // does not break the setter that raised the notification.
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }
    }
}
