/*
 * Keeps a per-target list of pending parameter edits for a tuning tool and decides when they can
 * be applied to or reverted from the selected drive. Selecting a target swaps in that target's
 * TargetParamsModel, reusing an earlier one if it exists, and moves event subscriptions from the
 * old target to the new one. Reads prefer a pending edit, then the bit-level temp copy, then the
 * base lookup. Writes that match the drive value drop the pending entry, and other writes are
 * recorded. Parameters split into bits via BitwiseTempParams are sent by setting or clearing one
 * bit of the parent value and sending the whole parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using SyreLio.Core.Base.Prism;
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tuner.Model
{
    public class ParametersToolModelExtended : ParametersToolModelBase
    {
        public event EventHandler CanApplyChangedEvent;
        public event EventHandler CanRevertChangedEvent;
        public event ParameterUpdated ChangedParamUpdatedEvent;
        public event ParameterUpdated ChangedParamRemovedEvent;
        public event EventHandler ChangedParamsClearEvent;

        private bool _canApply;
        private bool _canRevert;
        /// <summary>
        /// Nesting counter behind ParamChangingByTool; each true must be balanced by a false.
        /// </summary>
        private int _paramChangingByTool;

        public ParametersContainer ChangedParams
        {
            get { return TargetParamsModel.ChangedParams; }
        }

        public bool CanApply
        {
            get { return _canApply; }
            set
            {
                if (_canApply != value)
                {
                    _canApply = value;
                    OnCanApplyChanged();
                    NotifyPropertyChanged("CanApply");
                }
            }
        }

        public bool CanRevert
        {
            get { return _canRevert; }
            set
            {
                if (_canRevert != value)
                {
                    _canRevert = value;
                    if (CanRevertChangedEvent != null)
                        CanRevertChangedEvent(this, EventArgs.Empty);
                    NotifyPropertyChanged("CanRevert");
                }
            }
        }

        /// <summary>
        /// Stays true until every "true" has been matched by a "false", so nested callers such as
        /// ApplyAllChangedParams and GetBestParamValue can each raise and lower it. While it is
        /// true, DriveParamUpdated returns before it touches ChangedParams.
        /// </summary>
        public bool ParamChangingByTool
        {
            get { return _paramChangingByTool > 0; }
            set
            {
                if (value)
                    _paramChangingByTool++;
                else
                    _paramChangingByTool--;
            }
        }

        /// <summary>
        /// Key is a parent parameter's full name and value is the base name of the temp parameter
        /// whose indexes 0..7 mirror the parent's low bits.
        /// </summary>
        public Dictionary<string, string> BitwiseTempParams { get; private set; }

        protected List<TargetParamsModel> ParamsPerTargets
        {
            set { _paramsPerTargets = value; }
        }

        /// <summary>
        /// Moves the three ChangedParams subscriptions from the old model to the new one, so the
        /// ChangedParam* events only ever forward changes of the active target. The initial
        /// instance is assigned to the field directly, so its events are wired only once the setter
        /// runs.
        /// </summary>
        public TargetParamsModel TargetParamsModel
        {
            get { return _targetParamsModel; }
            private set
            {
                if (_targetParamsModel != value)
                {
                    if (_targetParamsModel != null)
                    {
                        _targetParamsModel.ChangedParams.ParameterUpdatedEvent -= OnChangedParamUpdated;
                        _targetParamsModel.ChangedParams.ParameterRemovedEvent -= OnChangedParamRemoved;
                        _targetParamsModel.ChangedParams.ClearEvent -= OnChangedParamsCleared;
                    }

                    _targetParamsModel = value;

                    if (_targetParamsModel != null)
                    {
                        _targetParamsModel.ChangedParams.ParameterUpdatedEvent += OnChangedParamUpdated;
                        _targetParamsModel.ChangedParams.ParameterRemovedEvent += OnChangedParamRemoved;
                        _targetParamsModel.ChangedParams.ClearEvent += OnChangedParamsCleared;
                    }
                }
            }
        }

        private List<TargetParamsModel> _paramsPerTargets = new List<TargetParamsModel>();
        private TargetParamsModel _targetParamsModel = new TargetParamsModel(null);

        public ParametersToolModelExtended()
            : base()
        {
            BitwiseTempParams = new Dictionary<string, string>();

            // Subscribes on the UI thread, so CommunicationEventHandler and the UI-bound updates
            // it triggers run there.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(CommunicationEventHandler, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);
        }

        /// <summary>
        /// Lets subclasses reach the base handling directly, skipping the register and refresh
        /// steps of the override below.
        /// </summary>
        protected void RaisBaseOnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            base.OnSelectedTargetChanged(e);
        }

        /// <summary>
        /// The old target is unregistered even when the tool is disabled, so a disabled tool keeps
        /// no handlers on a target it no longer shows. The base call comes last, after the new
        /// model is in place.
        /// </summary>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            UnRegisterTarget(e.OldTarget);

            if (IsEnabled)
            {
                SingleAxisTargetModel target = e.NewTarget as SingleAxisTargetModel;
                HandleNewTarget(target);
                UpdateApplyRevert();
            }

            base.OnSelectedTargetChanged(e);
        }

        protected virtual void UnRegisterTarget(TargetModel oldTarget)
        {
            SingleAxisTargetModel oldtargetModel = oldTarget as SingleAxisTargetModel;
            if (oldtargetModel != null)
            {
                oldtargetModel.UpToDateParamsContainer.ParameterUpdatedEvent -= DriveParamUpdated;
                oldtargetModel.ResetCalledEvent -= ResetCalled;
                oldtargetModel.LoadDriveCalledEvent -= LoadCalled;
            }
        }

        /// <summary>
        /// Reuses the TargetParamsModel stored for this target, so pending edits and failures
        /// survive selecting another target and coming back. A null target also gets a stored
        /// model. Only a non-null target is registered for drive updates, reset and load.
        /// </summary>
        protected void HandleNewTarget(SingleAxisTargetModel newTarget)
        {
            TargetParamsModel targetParams = _paramsPerTargets.FirstOrDefault(p => p.Target == newTarget);
            if (targetParams == null)
            {
                targetParams = new TargetParamsModel(newTarget);
                _paramsPerTargets.Add(targetParams);
            }

            TargetParamsModel = targetParams;

            if (newTarget != null)
            {
                // load bitwise params
                UpdateBitwiseParams();

                // register to new target
                newTarget.UpToDateParamsContainer.ParameterUpdatedEvent += DriveParamUpdated;
                newTarget.ResetCalledEvent += ResetCalled;
                newTarget.LoadDriveCalledEvent += LoadCalled;
                UpdateData(UpdateSource.SelectedTargetChanged);
            }
        }

        protected virtual void UpdateData(UpdateSource source)
        {
        }

        protected virtual void OnCanApplyChanged()
        {
            if (CanApplyChangedEvent != null)
                CanApplyChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// For each parent, reads its best integer value and writes bits 0..7 into the temp
        /// parameter. For example, a parent of 5 gives indexes 0 and 2 as true and the rest false.
        /// </summary>
        protected virtual void UpdateBitwiseParams()
        {
            foreach (var tempParam in BitwiseTempParams)
            {
                int parentParam = GetBestParamValueAsInteger(tempParam.Key);
                for (int index = 0; index < 8; index++)
                {
                    TargetParamsModel.TempParams.UpdateParam(tempParam.Value, index, ModelUtils.GetBit(parentParam, index));
                }
            }
        }

        /// <summary>
        /// For the selected target, a connect or refresh discards pending edits through
        /// ResetParams, while a disconnect keeps them and only refreshes the UI state. For any
        /// other target with a stored model, a connect or refresh clears its pending edits and
        /// failures, because the drive values are now current.
        /// </summary>
        protected virtual void CommunicationEventHandler(CommunicationEventData data)
        {
            if (data.TargetModel == null)
                return;

            if (data.TargetModel == SelectedTarget)
            {
                if ((data.CommunicationEventType == Communication.Base.CommunicationEventType.Connect ||
                     data.CommunicationEventType == Communication.Base.CommunicationEventType.RefreshValue
                     || data.CommunicationEventType == Communication.Base.CommunicationEventType.Disconnect) && IsEnabled)
                {
                    if (data.CommunicationEventType != Communication.Base.CommunicationEventType.Disconnect)
                        ResetParams(false, false);
                    if (Visible)
                    {
                        UpdateApplyRevert();

                        UpdateData(UpdateSource.TargetConnection);
                    }
                }
            }
            else
            {
                // if target connected or refreshed - clear its changed params
                TargetParamsModel targetParams =
                    _paramsPerTargets.FirstOrDefault(x => x.Target == data.TargetModel);

                if (targetParams != null)
                {
                    if (data.CommunicationEventType == Communication.Base.CommunicationEventType.Connect ||
                        data.CommunicationEventType == Communication.Base.CommunicationEventType.RefreshValue)
                    {
                        targetParams.ChangedParams.Clear();
                        targetParams.FailedParamsNames.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// First refreshes the bit-level temp copy when the updated parameter is a bitwise parent.
        /// The name it looks up in BitwiseTempParams is the temp base name, and every stored bit
        /// index is recomputed from the new integer value. The pending-edit cleanup that follows is
        /// skipped while the tool itself is reading or sending.
        /// </summary>
        protected virtual void DriveParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            ParametersContainer cnt = sender as ParametersContainer;
            object newvalue = null;
            if (cnt.GetValue(args.Name, args.Index, ref newvalue))
            {
                if (BitwiseTempParams.ContainsKey(args.FullName))
                {
                    string parentParamName = BitwiseTempParams[args.FullName];
                    CommandsContainer parent = ParamsContainerExtender.GetParamsByName(this.TargetParamsModel.TempParams, parentParamName);
                    foreach (var bit in parent.Params.Keys)
                        this.TargetParamsModel.TempParams.UpdateParam(bit.Key, bit.Value, ModelUtils.GetBit((int)newvalue, bit.Value));
                }
            }


            // Drive updates caused by the tool's own sends and reads must not remove pending
            // entries here.
            if (ParamChangingByTool) return;


            // if the changed parameter is updated, remove value from temporal list
            string paramFullName = args.FullName.ToUpper();
            if (ChangedParams.Contains(paramFullName))
            {
                bool removed = false;
                object changedValue = null;
                // check if changed param value == actuall updated value
                // if so, its already applied
                if (ChangedParams.GetValueByFullName(paramFullName, ref changedValue) && changedValue.Equals(args.NewValue))
                    removed = true;

                // The pending entry is dropped either way; the flag is true only when the drive
                // now reports the same value as the pending edit.
                ChangedParams.RemoveByFullName(paramFullName, removed);
                UpdateApplyRevert();
            }
        }

        private void ResetCalled(object sender, EventArgs e)
        {
            ResetParams(true, false);
        }

        private void LoadCalled(object sender, EventArgs e)
        {
            ResetParams(false, true);
        }

        /// <summary>
        /// TempParams is cleared before UpdateBitwiseParams refills it from current values, so no
        /// stale bits remain.
        /// </summary>
        public virtual void ResetParams(bool byReset, bool byLoad)
        {
            ChangedParams.Clear();
            TargetParamsModel.TempParams.Clear();
            UpdateBitwiseParams();
            TargetParamsModel.FailedParamsNames.Clear();
            UpdateApplyRevert();
        }

        /// <summary>
        /// Does nothing while the tool is hidden, so the flags can be stale until the next call
        /// while visible. Revert needs only a pending edit, and Apply also needs a connected
        /// target.
        /// </summary>
        public virtual void UpdateApplyRevert()
        {
            if (!Visible)
                return;

            if (ChangedParams.Params.Count > 0)
            {
                CanRevert = true;
                CanApply = SelectedTarget != null && SelectedTarget.Connected;
            }
            else
            {
                CanApply = false;
                CanRevert = false;
            }
        }

        /// <summary>
        /// Iterates a ToList snapshot because each successful SendParamCheckErr removes its entry
        /// from ChangedParams during the loop. Keys are (name, index) pairs rebuilt into
        /// "NAME[index]" form. Failures are collected in FailedParamsNames instead of stopping the
        /// loop.
        /// </summary>
        public void ApplyAllChangedParams()
        {
            if (ChangedParams != null && ChangedParams.Size > 0)
            {
                ParamChangingByTool = true;
                TargetParamsModel.FailedParamsNames.Clear();
                SingleAxisTargetModel target = SelectedTarget as SingleAxisTargetModel;
                if (target != null && target.Connected)
                {
                    foreach (var pair in ChangedParams.Params.ToList())
                    {
                        string name = string.Format("{0}[{1}]", pair.Key.Key, pair.Key.Value);
                        SendParamCheckErr(name, pair.Value);
                    }
                }
                ParamChangingByTool = false;
            }

            UpdateApplyRevert();
        }

        /// <summary>
        /// The count is taken before clearing, so UpdateData runs only when something was actually
        /// reverted.
        /// </summary>
        public void RevertAllChangedParams()
        {
            bool isUpdateDataNeeded = ChangedParams.Params.Count > 0;
            ChangedParams.Clear();
            TargetParamsModel.FailedParamsNames.Clear();

            if (isUpdateDataNeeded)
                UpdateData(UpdateSource.RevertCalled);

            UpdateApplyRevert();

        }

        /// <summary>
        /// Only the update path recomputes Apply/Revert. The removed and cleared paths just forward
        /// their event.
        /// </summary>
        public void OnChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            if (ChangedParamUpdatedEvent != null)
                ChangedParamUpdatedEvent(sender, args);
            UpdateApplyRevert();
        }

        public void OnChangedParamRemoved(object sender, ParameterChangedEventArgs args)
        {
            if (ChangedParamRemovedEvent != null)
                ChangedParamRemovedEvent(sender, args);
        }

        public void OnChangedParamsCleared(object sender, EventArgs args)
        {
            if (ChangedParamsClearEvent != null)
                ChangedParamsClearEvent(sender, args);
        }

        /// <summary>
        /// Lookup order is pending edit, then the temp copy for bitwise temp names, then the base
        /// lookup for other names. A bitwise temp name that is missing from TempParams returns
        /// false without trying the base. Every exit lowers ParamChangingByTool once, matching the
        /// raise at the top.
        /// </summary>
        public override bool GetBestParamValue(string fullName, out object val)
        {
            ParamChangingByTool = true;

            val = null;

            if (ChangedParams.GetValueByFullName(fullName, ref val))
            {
                ParamChangingByTool = false;

                return true;
            }

            if (BitwiseTempParams.Values.Any(x => x == (fullName.Split('[')[0])))
            {
                if (TargetParamsModel.TempParams.GetValueByFullName(fullName, ref val))
                {
                    ParamChangingByTool = false;

                    return true;
                }
            }
            else if (base.GetBestParamValue(fullName, out val))
            {
                ParamChangingByTool = false;
                return true;
            }

            ParamChangingByTool = false;

            return false;
        }

        /// <summary>
        /// Same order as GetBestParamValue but without the base fallback, so it answers only from
        /// local pending edits and temp bits.
        /// </summary>
        public bool GetLocalBestParamValue(string fullName, out object val)
        {
            ParamChangingByTool = true;

            val = null;

            if (ChangedParams.GetValueByFullName(fullName, ref val))
            {
                ParamChangingByTool = false;

                return true;
            }

            if (BitwiseTempParams.Values.Any(x => x == (fullName.Split('[')[0])) && TargetParamsModel.TempParams.GetValueByFullName(fullName, ref val))
			{
				ParamChangingByTool = false;

				return true;
			}

            ParamChangingByTool = false;

            return false;
        }

        /// <summary>
        /// Names are upper-cased so they match the upper-cased keys DriveParamUpdated looks up. A
        /// value equal to the current best value changes nothing. A value equal to the drive's
        /// value, taken from TempParams first and then SelectedDrive, cancels any pending edit.
        /// Only a real difference is recorded and passed to the base.
        /// </summary>
        public override bool SafelyUpdateParamByFullName(string paramName, object value, bool applyToDrive = false)
        {
            // arrange the param name
            paramName = paramName.ToUpper();

            object currValue = null;
            // check if the value exist and equal to new value
            if (GetBestParamValue(paramName, out currValue)
                && ValuesEquals(currValue, value))
            {
                // if equals, do nothing
                return false;
            }

            // set the status value according to the drive current value
            object driveCurrValue = null;
            if (SelectedDrive != null && !TargetParamsModel.TempParams.GetValueByFullName(paramName, ref driveCurrValue))
                driveCurrValue = SelectedDrive.GetBestValueOfParamByFullName(paramName);

            if (driveCurrValue != null && ValuesEquals(driveCurrValue, value))
            {
                // if set with the same param as drive current - remove it from changed list
                ChangedParams.RemoveByFullName(paramName, false);
                TargetParamsModel.FailedParamsNames.Remove(paramName);
                return false;
            }
            else
            {
                ChangedParams.UpdateParamByFullName(paramName, value);
                TargetParamsModel.FailedParamsNames.Remove(paramName);
                return base.SafelyUpdateParamByFullName(paramName, value, applyToDrive);
            }
        }

        /// <summary>
        /// Like SafelyUpdateParamByFullName, but the current value comes from
        /// GetLocalBestParamValue and the drive value from TempParams, then from the selected
        /// target's UpToDateParamsContainer. Without a single-axis target there is no drive
        /// comparison and the edit is always recorded.
        /// </summary>
        public bool SafelyLocalUpdateParamByFullName(string paramName, object value, bool applyToDrive = false)
        {
            // arrange the param name
            paramName = paramName.ToUpper();

            object currValue = null;
            // check if the value exist and equal to new value
            if (GetLocalBestParamValue(paramName, out currValue)
                 && ValuesEquals(currValue, value))
            {
                // if equals, do nothing
                return false;
            }

            // set the status value according to the drive current value
            object driveCurrValue = null;

            SingleAxisTargetModel target = SelectedTarget as SingleAxisTargetModel;

            if (target != null)
		    {
				if (TargetParamsModel.TempParams.GetValueByFullName(paramName, ref driveCurrValue) 
					|| target.UpToDateParamsContainer.GetValueByFullName(paramName, ref driveCurrValue))
                {
                    if (ValuesEquals(driveCurrValue, value))
                    {
                        // if set with the same param as drive current - remove it from changed list
                        ChangedParams.RemoveByFullName(paramName, false);
                        TargetParamsModel.FailedParamsNames.Remove(paramName);
                        return false;
                    }
                }
		    }

            ChangedParams.UpdateParamByFullName(paramName, value);
            TargetParamsModel.FailedParamsNames.Remove(paramName);
            return base.SafelyUpdateParamByFullName(paramName, value, applyToDrive);
        }

        /// <summary>
        /// Returns false without sending when there is no connected single-axis target.
        /// </summary>
        public override bool SendParamCheckErr(string paramName, object value, bool refresh = false)
        {
            SingleAxisTargetModel target = SelectedTarget as SingleAxisTargetModel;

            if (target != null && target.Connected)
            {
                // for 'bitwise' params, we invoke change on the temp param
                // and then update the bit in the "origianl" description
                string originalParam = paramName;
                // A temp bit name like NAME[3] with bool true and a parent value of 5 sets bit 3,
                // giving 13. The parent is recorded as a pending edit and is sent instead of the
                // bit.
                if (BitwiseTempParams.ContainsValue(paramName.Split('[')[0]))
                {
                    // Splitting on both brackets leaves the base name at index 0 and the bit index
                    // text at index 1.
                    var paramDetails = paramName.Split('[', ']');
                    string parentParamName = BitwiseTempParams.First(p => p.Value == paramDetails[0]).Key;
                    if (value is bool)
                    {
                        var parentParamVal = GetBestParamValueAsInteger(parentParamName);
                        int valueToSet = int.Parse(paramDetails[1]);
                        if ((bool)value)
                            ModelUtils.SetBit(ref parentParamVal, valueToSet);
                        else
                            ModelUtils.ClearBit(ref parentParamVal, valueToSet);

                        SafelyUpdateParamByFullName(parentParamName, parentParamVal);

                        paramName = parentParamName;
                        value = parentParamVal;
                    }
                }

                // Failures are keyed by the name the caller used, so a failed bit send is reported
                // against the bit, not its parent.
                TargetParamsModel.FailedParamsNames.Remove(originalParam);

                string error;
                if (!target.SendParamCheckErr(paramName, value, out error, refresh, 1000))
                {
                    CheckErrorID(paramName, value, ref error);
                    log.Error(error);
                    TargetParamsModel.FailedParamsNames.Add(originalParam, error);
                    return false;
                }
                else
                {
                    // On success both the sent parent and the original bit name are dropped from
                    // pending edits.
                    ChangedParams.RemoveByFullName(paramName, true);

                    if (originalParam != paramName)
                        ChangedParams.RemoveByFullName(originalParam, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares by Equals first, then converts the second value to the first one's type with
        /// the invariant culture. For example, the int 5 and the string "5" compare equal after
        /// conversion. A failed conversion counts as not equal instead of throwing.
        /// </summary>
        private bool ValuesEquals(object value1, object value2)
        {
            if (value1.Equals(value2))
                return true;

            Type t1 = value1.GetType();
            Type t2 = value2.GetType();

            try
            {
                if (t1 != t2 && value1.Equals(Convert.ChangeType(value2, t1, System.Globalization.CultureInfo.InvariantCulture)))
                    return true;
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// The drive reply is the text after the first space of the error. For ids 27 and 107 only,
        /// the text from the first colon on is replaced with ", " and the drive error details, so
        /// an error "A: B" becomes "A, details". Any other id leaves the error unchanged.
        /// </summary>
        private void CheckErrorID(string fullName, object value, ref string error)
        {
            int id;
            string driveReply = error.Substring(error.IndexOf(" ") + 1);

            DriveErrorProcessorBase.ParseDriveReply(driveReply, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}={1}", fullName, value), out id);

            switch (id)
            {
                case 27:
                case 107:
                    {
                        string obj2StringInvCulture = ParametersContainer.Obj2StringInvCulture(value);
                        string param = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}={1}", fullName, obj2StringInvCulture);
                        DeviceErrorMessage errorMessage;
                        SelectedDrive.ErrorProcessor.CreateErrorFromDriveErrorId(driveReply, param, out errorMessage, SelectedDrive);
                        error = error.Remove(error.IndexOf(":")) + ", " + errorMessage.Details;
                        break;
                    }
            }

        }

        private static readonly ILog log = LogManager.GetLogger(typeof(ParametersToolModelExtended));
    }
}
