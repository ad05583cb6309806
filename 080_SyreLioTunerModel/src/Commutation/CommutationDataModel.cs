/*
 * Holds commutation and auto-phasing state on top of the recorder base: the chosen auto-phasing
 * method, the hold state, a worker flag and an editable parameter list. IsHiperfacePresent scans
 * the four sockets of the recorder's selected target for a SerialAbsoluteHiperface sensor and
 * records the socket it finds, which HiperfaceSocketNum then reports. GetAutoPhasingParameters
 * turns the parameter list into a CommandsContainer. The two On methods raise the auto-phasing
 * events for any subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Tuner.Model.Commutation
{
    public class CommutationDataModel : TunerBaseModelWithRecorder
    {
        private KeyValuePair<AutoPhasingID, string> _selectedAutoPhasingMethod;
        /// <summary>
        /// Only IsHiperfacePresent writes this field; 0 means no socket has been found yet.
        /// </summary>
        private int _hiperfaceSocketNum = 0;
        private bool _isHoldState;

        //Properties
        public KeyValuePair<AutoPhasingID, string> SelectedAutoPhasingMethod
        {
            get { return _selectedAutoPhasingMethod; }
            set { _selectedAutoPhasingMethod = value; }
        }

        /// <summary>
        /// Return true if there is hiperface sensor on one of the sockets
        /// </summary>
        public bool IsHiperfacePresent
        {
            get
            {
                // The target comes from the recorder, so the result depends on the recorder's
                // selected target; a missing or non single-axis target gives false.
                SingleAxisTargetModel singleAxisTarget = RecorderModel.SelectedTarget as SingleAxisTargetModel;
                if (singleAxisTarget == null)
                {
                    return false;
                }
                // Checks CA[41] through CA[44] in order and stops at the first Hiperface socket;
                // for example, matches on CA[42] and CA[44] record 2.
                for (int i = 1; i < 5; i++)
                {
                    int paramNumber = 40 + i;
                    string paramName = "CA[" + paramNumber + "]";
                    // A null value from GetBestValueOfParam is skipped rather than cast.
                    var value = singleAxisTarget.GetBestValueOfParam("CA", paramNumber);
                    if(value == null)
                    {
                        continue;
                    }
                    SensorID caType = (SensorID)value;
                    if(caType == SensorID.SerialAbsoluteHiperface)
                    {
                        _hiperfaceSocketNum = i;
                        return true;
                    }
                }
                // When nothing matches, the stored socket number keeps any earlier match;
                // HiperfaceSocketNum returns it only after a scan succeeds.
                return false;
            }

        }

        public int HiperfaceSocketNum
        {
            get 
            {
                // Rescans on every read, so the number reflects the current target, and returns 0
                // when no Hiperface sensor is found.
                if (IsHiperfacePresent)
                {
                    return _hiperfaceSocketNum;
                }
                return 0;
                
            }
        }


        public bool WorkerRunning
        {
            get;
            set;
        }

        private ObservableCollection<IPropItem> _parametersList = new ObservableCollection<IPropItem>();
        public ObservableCollection<IPropItem> ParametersList
        {
            get { return _parametersList; }
            set { _parametersList = value; }
        }

        public bool IsHoldState
        {
            get { return _isHoldState; }
            set { _isHoldState = value; }
        }

        public CommandsContainer GetAutoPhasingParameters()
        {
            CommandsContainer cmds = new CommandsContainer();
            // Copies each item's name and current value into a new container; an empty list yields
            // an empty container.
            foreach (IPropItem item in _parametersList)
            {
                cmds.UpdateParamWithNumber(item.Name, item.GetValue());
            }
            return cmds;
        }

        /// <summary>
        /// The event is triggered when the auto phasing process will be done
        /// </summary>
        public event EventHandler AutoPhasingDoneEvent;

        /// <summary>
        /// Trigger the AutoPhasingDone Event
        /// </summary>
        public void OnAutoPhasingDone()
        {
            // The event is raised only when a handler is attached.
            if (this.AutoPhasingDoneEvent != null)
            {
                this.AutoPhasingDoneEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The event is triggered when the auto phasing test was partially done
        /// </summary>
        public event EventHandler AutoPhasingPartiallyRecordedEvent;

        /// <summary>
        /// Trigger the AutoPhasingPartiallyRecorded Event
        /// </summary>
        public void OnAutoPhasingPartiallyRecorded()
        {
            // As with AutoPhasingDoneEvent, nothing is raised without a subscriber, and the sender
            // is this model.
            if (this.AutoPhasingPartiallyRecordedEvent != null)
            {
                this.AutoPhasingPartiallyRecordedEvent(this, EventArgs.Empty);
            }
        }


    }
}
