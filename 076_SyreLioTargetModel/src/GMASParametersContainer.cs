namespace SyreLio.Target.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Logging;
    using SyreLio.Target.Model.TargetDevices;
    using DraleLix.GMAS.MMCLibDotNET;
    using DraleLix.GMAS.MMCLibDotNET.Personality;
    using DraleLix.Common.EASComponents.Personality;
    using System.Resources;
    using Core.Base;
    using DraleLix.GMAS.MMCLibDotNET;
    using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
    using SyreLio.Communication.GMAS;
    using System.Threading;
    
    /// <summary>
    /// Container of the GMAS parameters, grouped by global, axis and vector groups
    /// </summary>
    public class GMASParametersContainer
    {
        #region Fields

        /// <summary>
        /// ILog reference...
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(GMASParametersContainer));
        /// <summary>
        /// ILog reference...
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(GMASParametersContainer));
        /// <summary>
        /// The key dictionary for global axis - its tie to the account the drive type
        /// </summary>
        public const string GlobalGroupName = "Global";
        /// <summary>
        /// Multicast delegate (notify) for Parameter updated change event of all member functions
        /// </summary>
        private ParameterUpdated parameterUpdatedEvent;
        /// <summary>
        /// Multicast delegate (notify) for Parameter removed change event of all member functions
        /// </summary>
        private ParameterUpdated parameterRemovedEvent;
        /// <summary>
        /// Multicast delegate (notify) for Parameter changed event of all member functions
        /// </summary>
        private EventHandler<GmasParameterConatinerChangedEventArgs> parameterChangedEvent;
        /// <summary>
        /// Multicast delegate (notify) for Load all parameters finished event of all member functions
        /// </summary>
        private EventHandler allLoadedEvent;
        /// <summary>
        /// All loading is done Flag
        /// </summary>
        private bool allLoaded;
        /// <summary>
        /// Multicast delegate (notify) for Parameter  Group Reloaded  of all member functions
        /// </summary>
        private EventHandler<GmasGroupParameterContainerChangedEventArgs> groupParametersChanged;
        /// <summary>
        /// Multicast delegate (notify) for Parameter  Clear parameters  of all member functions
        /// </summary>
        private EventHandler<ClearGmasParametersEventArgs> parametersCleared;
        /// <summary>
        /// GMAS parameter groups
        /// </summary>
        private Dictionary<string, GroupTypeAndParametersContainer> _parameters = new Dictionary<string, GroupTypeAndParametersContainer>();
        /// <summary>
        /// GMAS parameter extra
        /// </summary>
        private Dictionary<string, GMASDriveObjectParameter> _extraParameters;
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the GMASParametersContainer class.
        /// </summary>
        public GMASParametersContainer()
        {
            try
            {
                // If the factory lookup fails or returns another type, ExtraParameters stays null.
                var gmasExtraParameters = ClassFactory.Instance.GetObject("GMASExtraParameters");
                this.ExtraParameters = gmasExtraParameters as Dictionary<string, GMASDriveObjectParameter>;
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Multicast delegate (notify) for Parameter updated change event of all member functions
        /// </summary>
        public event ParameterUpdated ParameterUpdatedEvent
        {
            add
            {
                ParameterUpdated original;
                ParameterUpdated current = this.parameterUpdatedEvent;
                // Lock-free add: the delegate is rebuilt and swapped in only if no other thread
                // changed it meanwhile. Otherwise the loop retries with the newer value. The other
                // event accessors work the same way.
                do
                {
                    original = current;
                    var updated = (ParameterUpdated)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<ParameterUpdated>(ref this.parameterUpdatedEvent, updated, original);
                }
                while (current != original);
            }

            remove
            {
                ParameterUpdated original;
                ParameterUpdated current = this.parameterUpdatedEvent;
                do
                {
                    original = current;
                    var updated = (ParameterUpdated)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<ParameterUpdated>(ref this.parameterUpdatedEvent, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Multicast delegate (notify) for Parameter removed change event of all member functions
        /// </summary>
        public event ParameterUpdated ParameterRemovedEvent
        {
            add
            {
                ParameterUpdated original;
                ParameterUpdated current = this.parameterRemovedEvent;
                do
                {
                    original = current;
                    var updated = (ParameterUpdated)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<ParameterUpdated>(ref this.parameterRemovedEvent, updated, original);
                }
                while (current != original);
            }

            remove
            {
                ParameterUpdated original;
                ParameterUpdated current = this.parameterRemovedEvent;
                do
                {
                    original = current;
                    var updated = (ParameterUpdated)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<ParameterUpdated>(ref this.parameterRemovedEvent, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Multicast delegate (notify) for Parameter changed change event of all member functions
        /// </summary>
        public event EventHandler<GmasParameterConatinerChangedEventArgs> ParameterChangedEvent
        {
            add
            {
                EventHandler<GmasParameterConatinerChangedEventArgs> original;
                EventHandler<GmasParameterConatinerChangedEventArgs> current = this.parameterChangedEvent;
                do
                {
                    original = current;
                    var updated = (EventHandler<GmasParameterConatinerChangedEventArgs>)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<GmasParameterConatinerChangedEventArgs>>(ref this.parameterChangedEvent, updated, original);
                }
                while (current != original);
            }

            remove
            {
                EventHandler<GmasParameterConatinerChangedEventArgs> original;
                EventHandler<GmasParameterConatinerChangedEventArgs> current = this.parameterChangedEvent;
                do
                {
                    original = current;
                    var updated = (EventHandler<GmasParameterConatinerChangedEventArgs>)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<GmasParameterConatinerChangedEventArgs>>(ref this.parameterChangedEvent, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Multicast delegate (notify) for Load all parameters finished event of all member functions
        /// </summary>
        public event EventHandler AllLoadedEvent
        {
            add
            {
                EventHandler original;
                EventHandler current = this.allLoadedEvent;
                do
                {
                    original = current;
                    var updated = (EventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.allLoadedEvent, updated, original);
                }
                while (current != original);
            }

            remove
            {
                EventHandler original;
                EventHandler current = this.allLoadedEvent;
                do
                {
                    original = current;
                    var updated = (EventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.allLoadedEvent, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Multicast delegate (notify) for Parameter Group Reloaded change event of all member functions
        /// </summary>
        public event EventHandler<GmasGroupParameterContainerChangedEventArgs> GroupParametersChanged
        {
            add
            {
                EventHandler<GmasGroupParameterContainerChangedEventArgs> original;
                EventHandler<GmasGroupParameterContainerChangedEventArgs> current = this.groupParametersChanged;
                do
                {
                    original = current;
                    var updated = (EventHandler<GmasGroupParameterContainerChangedEventArgs>)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<GmasGroupParameterContainerChangedEventArgs>>(ref this.groupParametersChanged, updated, original);
                }
                while (current != original);
            }

            remove
            {
                EventHandler<GmasGroupParameterContainerChangedEventArgs> original;
                EventHandler<GmasGroupParameterContainerChangedEventArgs> current = this.groupParametersChanged;
                do
                {
                    original = current;
                    var updated = (EventHandler<GmasGroupParameterContainerChangedEventArgs>)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<GmasGroupParameterContainerChangedEventArgs>>(ref this.groupParametersChanged, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Multicast delegate (notify) for Parameter  Clear parameters change event of all member functions
        /// </summary>
        public event EventHandler<ClearGmasParametersEventArgs> ParametersCleared
        {
            add
            {
                EventHandler<ClearGmasParametersEventArgs> original;
                EventHandler<ClearGmasParametersEventArgs> current = this.parametersCleared;
                do
                {
                    original = current;
                    var updated = (EventHandler<ClearGmasParametersEventArgs>)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<ClearGmasParametersEventArgs>>(ref this.parametersCleared, updated, original);
                }
                while (current != original);
            }

            remove
            {
                EventHandler<ClearGmasParametersEventArgs> original;
                EventHandler<ClearGmasParametersEventArgs> current = this.parametersCleared;
                do
                {
                    original = current;
                    var updated = (EventHandler<ClearGmasParametersEventArgs>)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler<ClearGmasParametersEventArgs>>(ref this.parametersCleared, updated, original);
                }
                while (current != original);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the drive Target Model object
        /// </summary>
        public MaestroTargetModel MaestroTarget { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameters have all been loaded
        /// </summary>
        public bool AllLoaded
        {
            get
            {
                return this.allLoaded;
            }

            set
            {
                // Only setting it to true raises AllLoadedEvent, and it does so on every such set,
                // even if it was already true.
                this.allLoaded = value;
                if (value)
                {
                    this.OnAllLoaded();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Parameters
        /// </summary>
        public Dictionary<string, GroupTypeAndParametersContainer> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        /// <summary>
        /// Gets or sets the extra Parameters
        /// </summary>
        public Dictionary<string, GMASDriveObjectParameter> ExtraParameters
        {
            get { return _extraParameters; }
            set { _extraParameters = value; }
        }

        /// <summary>
        /// Gets or sets the VersionNumber configured to the drive
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets if the drive version is default (i.e zero values) or configured to it
        /// </summary>
        public bool IsDefualtVersion { get; set; }
        #endregion

        /// <summary>
        /// on all loaded event raiser
        /// </summary>
        protected void OnAllLoaded()
        {
            // The handler is read twice, so a handler removed between the check and the call can
            // leave a null delegate.
            if (this.allLoadedEvent != null)
            {
                this.allLoadedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update the given param value
        /// </summary>
        /// <param name="param"> The maestro parameter object to download</param>
        /// <param name="axisName"> The axis to download the value to </param>
        /// <param name="value"> The new value </param>
        /// <param name="maestroTarget"> The maestro target model </param>
        /// <returns> if true so the set operation succeeded </returns>
        public bool UpdateParameter(MaestroParameter param, string axisName, object value, MaestroTargetModel maestroTarget)
        {
            try
            {
                // A disconnected target or a null parameter sends nothing and still returns true.
                if (maestroTarget != null && maestroTarget.Connected && param != null)
                {
                    if (param is GMASDriveObjectParameter)
                    {
                        var odParam = param as GMASDriveObjectParameter;
                        var axis = maestroTarget.GetAxisByName(axisName);
                        // A missing axis or a null value makes the method skip the write and still
                        // return true.
                        if (axis != null && axis.Axis != null && value != null)
                        {
                            if (odParam.ValueDataType == typeof(float) || odParam.ValueDataType == typeof(double))
                            {
                                // Float and double are both sent as Single, so a double loses
                                // precision on the drive. The local copy still keeps the
                                // unconverted value.
                                axis.Axis.DownloadSDO((ushort)odParam.ParameterIndex, (byte)odParam.ParameterSubIndex, Convert.ToSingle(value), 5000);
                                // The local copy is updated only after the SDO download returns,
                                // so a download that throws leaves the local value unchanged.
                                this.UpdateParamByFullName(axisName, param.ParameterName, value);
                            }
                            else if (odParam.ValueDataType == typeof(byte))
                            {
                                axis.Axis.DownloadSDO((ushort)odParam.ParameterIndex, (byte)odParam.ParameterSubIndex, Convert.ToByte(value), 5000);
                                this.UpdateParamByFullName(axisName, param.ParameterName, value);
                            }
                            else if (odParam.ValueDataType == typeof(short))
                            {
                                axis.Axis.DownloadSDO((ushort)odParam.ParameterIndex, (byte)odParam.ParameterSubIndex, Convert.ToInt16(value), 5000);
                                this.UpdateParamByFullName(axisName, param.ParameterName, value);
                            }
                            else if (odParam.ValueDataType == typeof(ushort))
                            {
                                axis.Axis.DownloadSDO((ushort)odParam.ParameterIndex, (byte)odParam.ParameterSubIndex, Convert.ToUInt16(value), 5000);
                                this.UpdateParamByFullName(axisName, param.ParameterName, value);
                            }
                            else if (odParam.ValueDataType == typeof(int))
                            {
                                axis.Axis.DownloadSDO((ushort)odParam.ParameterIndex, (byte)odParam.ParameterSubIndex, Convert.ToInt32(value), 5000);
                                this.UpdateParamByFullName(axisName, param.ParameterName, value);
                            }
                            else if (odParam.ValueDataType == typeof(uint))
                            {
                                axis.Axis.DownloadSDO((ushort)odParam.ParameterIndex, (byte)odParam.ParameterSubIndex, Convert.ToUInt32(value), 5000);
                                this.UpdateParamByFullName(axisName, param.ParameterName, value);
                            }
                            else
                            {
                                // An unsupported type is only logged, and the method still returns
                                // true.
                                Log.Debug(string.Format("The parameter {0}.{1} with invalid type {2}", (ushort)odParam.ParameterIndex, (byte)odParam.ParameterSubIndex, odParam.ValueDataType.Name));
                            }
                        }
                    }
                    else
                    {
                        // Parameters that are not object-dictionary parameters need the TCP
                        // communication. Any other communication type makes the method return
                        // false.
                        var maestroCommunication = maestroTarget.Communication as GMASCommunicationTCP;
                        if (maestroCommunication == null)
                        {
                            Log.Error("maestroCommunication == null");

                            return false;
                        }

                        // Global writes always send a single sample.
                        byte numberOfSamples = 1;
                        if (param.IsGlobalParameter)
                        {
                            // ValueType "0" selects the integer/bool global write. Any other
                            // ValueType is written as a double.
                            if (param.ValueType == "0")
                            {
                                maestroCommunication.WriteGlobalBoolParameterBase(Convert.ToUInt32(value), Convert.ToUInt32(param.eNumNumber), param.ArraySize, numberOfSamples);
                            }
                            else
                            {
                                maestroCommunication.WriteGlobalParameterBase(Convert.ToDouble(value), param.ArraySize, numberOfSamples, Convert.ToUInt32(param.eNumNumber));
                            }
                        }
                        else if (param.IsAxisParameter && param.IsVectorParameter)
                        {
                            var groupNet = maestroTarget.Groups.FirstOrDefault(t => t.Name == axisName);
                            if (groupNet != null)
                            {
                                // A vector parameter on a named group is written as one value
                                // through the group overload. value.GetType() decides the write
                                // path, so only int, uint, long, enum or double values are sent.
                                SetParameterValue(groupNet, param.ArraySize, param.eNumNumber, value.GetType(), value);
                            }
                            else
                            {
                                // When no group has this name, the same parameter is tried on an
                                // axis.
                                var model = maestroTarget.Axes.FirstOrDefault(t => t.Name == axisName) as GMASNetworkTargetModel;

                                if (model != null)
                                {
                                    SetParameterValue(model, param.ArraySize, param.eNumNumber, value.GetType(), value);
                                }
                                else
                                {
                                    Log.Error("TargetModel == null");

                                    return false;
                                }
                            }
                        }
                        else if (param.IsAxisParameter)
                        {
                            var model = maestroTarget.Axes.FirstOrDefault(t => t.Name == axisName) as GMASNetworkTargetModel;

                            if (model != null)
                            {
                                SetParameterValue(model, param.ArraySize, param.eNumNumber, value.GetType(), value);
                            }
                            else
                            {
                                Log.Error("TargetModel == null");

                                return false;
                            }
                        }
                        else if (param.IsVectorParameter)
                        {
                            var groupNet = maestroTarget.Groups.FirstOrDefault(t => t.Name == axisName);
                            if (groupNet != null)
                            {
                                var parameters = GetGroupParametersArgs(groupNet, param.eNumNumber, param.ArraySize, value);
                                // The group write takes at most 5 entries per call, so larger sets
                                // are sent in chunks of 5.
                                if (parameters.Count() <= 5)
                                {
                                    maestroCommunication.WriteGroupParametersBase(
                                        groupNet.MmcGroup,
                                        parameters,
                                        MC_EXECUTION_MODE.mcBlocking,
                                        (byte)parameters.Count());
                                }
                                else
                                {
                                    // must send in chunks of 5
                                    maestroCommunication.WriteGroupParametersBase(
                                        groupNet.MmcGroup,
                                        parameters,
                                        MC_EXECUTION_MODE.mcBlocking,
                                        (byte)5); 

                                    // The first chunk (indices 0-4) is already sent above, so this
                                    // loop starts at 5 and moves each later chunk of up to 5
                                    // entries to the front of the array before sending it with
                                    // that count.
                                    for (int i = 5; i < parameters.Count(); i += 5)
                                    {
                                        // Size of this chunk: 5 unless fewer remain. Example: with
                                        // 12 entries the chunks start at 5 and 10, so their sizes
                                        // are 5 and 2.
                                        var parametersChunk = Math.Min(5, parameters.Count() - i);
                                        for (int j = i; j < i + parametersChunk; j++)
                                        {
                                             // This copies in place over the entries already sent,
                                             // so after the loop the array no longer holds the
                                             // caller's original order.
                                             parameters[j - i] = parameters[j];
                                        }

                                        maestroCommunication.WriteGroupParametersBase(
                                        groupNet.MmcGroup,
                                        parameters,
                                        MC_EXECUTION_MODE.mcBlocking,
                                        (byte)parametersChunk);

                                    }   
                                }
                            }
                        }

                        // The local copy follows the value written, as for drive object parameters.
                        this.UpdateParamByFullName(axisName, param.ParameterName, value, param, maestroTarget.TargetType);
                    }
                }

                // Reaching this point means no write path reported a failure. It does not mean a
                // value was sent, because several branches do nothing and fall through to here.
                return true;
            }
            catch (MMCException mex)
            {
                // An MMCException is rethrown to the caller, but "throw mex" resets its stack
                // trace. Every other exception is logged and returns false.
                throw mex;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
                return false;
            }
        }

        #region InternalArgs

        /// <summary>
        ///  function calculates the internalargs for the dictionary[int, obj] in the groupParameterBase
        /// </summary>
        /// <param name="gmasNodeModel">The node model that holds the axis reference</param>
        /// <param name="parameterNumber">The parameter number</param>
        /// <param name="arrIndex">The parameter array size</param>
        /// <param name="value">The values, keyed by their 1 based index</param>
        /// <returns>The group parameters arguments</returns>
        public static GroupParametersArgs[] GetGroupParametersArgs(IGmasNodeModel gmasNodeModel, int parameterNumber, int arrIndex, object value)
        {
            if (gmasNodeModel == null)
            {
                // Returns null for a missing node. UpdateParameter calls Count() on the result,
                // and that call would throw on null.
                return null;
            }

            // The value must be a Dictionary<int, object> keyed from 1. Any other type makes this
            // cast throw.
            Dictionary<int, object> newValues = (Dictionary<int, object>)value;

            // The array length is the entry count and each entry goes to the slot Key - 1, so the
            // keys must be exactly 1..Count. A gap leaves a null slot, and a key above Count
            // throws IndexOutOfRange.
            GroupParametersArgs[] groupParamArgs = new GroupParametersArgs[newValues.Count];
            foreach (var item in newValues)
            {
                GroupParametersArgs parameter = new GroupParametersArgs()
                {
                    usAxisRef = gmasNodeModel.AxisReference,
                    iParameterNumber = parameterNumber,
                    iParameterIndex = item.Key - 1, // item.Key is 1 indexed
                    dbValue = Convert.ToDouble(item.Value)
                };

                groupParamArgs[item.Key - 1] = parameter;
            }

            return groupParamArgs;
        }

        public static DraleLix.GMAS.MMCLibDotNET.MMCNode GetMMCNode(GMASNetworkTargetModel gmasTargetModel)
        {
            DraleLix.GMAS.MMCLibDotNET.MMCNode mmcNode = null;
            if (gmasTargetModel.Axis != null)
            {
                // The Axis reference wins over MmcNode when both are set.
                mmcNode = gmasTargetModel.Axis;
            }
            else if (gmasTargetModel.MmcNode != null)
            {
                mmcNode = gmasTargetModel.MmcNode;
            }

            return mmcNode;
        }

        /// <summary>
        ///  function sets the  parameter value in the combination database
        /// </summary>
        /// <param name="gmasTargetModel">The axis target model</param>
        /// <param name="arrIndex">The parameter array index</param>
        /// <param name="parameterNumber">The parameter number</param>
        /// <param name="parameterType">The type of the value</param>
        /// <param name="value">The new value</param>
        public static void SetParameterValue(GMASNetworkTargetModel gmasTargetModel, int arrIndex, int parameterNumber, Type parameterType, object value)
        {
            if (gmasTargetModel != null && gmasTargetModel.Communication != null)
            {
                MMCNode mmcNode = GetMMCNode(gmasTargetModel);
                if (mmcNode != null)
                {
                    GMASCommunicationTCP gmasComTcp = gmasTargetModel.Communication as GMASCommunicationTCP;
                    // Writes happen only while the TCP link is online. Otherwise the call returns
                    // without sending and without reporting this.
                    if (gmasComTcp != null && gmasComTcp.IsOnline())
                    {
                        // All integral and enum types are narrowed to Int32 and go through the
                        // bool/integer write. Convert.ToInt32 throws OverflowException for a uint
                        // above int.MaxValue or a long out of range.
                        if (parameterType == typeof(uint) || parameterType == typeof(int) || parameterType.IsEnum || parameterType == typeof(long))
                        {
                            var val = Convert.ToInt32(value);
                            gmasComTcp.SetBoolParameterBase(mmcNode, val, (uint)parameterNumber, arrIndex);
                        }
                        else if (parameterType == typeof(double))
                        {
                            var val = Convert.ToDouble(value);
                            gmasComTcp.SetParameterBase(mmcNode, val, (uint)parameterNumber, arrIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  function sets the  parameter value in the combination database
        /// </summary>
        /// <param name="gmasTargetModel">The group target model</param>
        /// <param name="arrIndex">The parameter array index</param>
        /// <param name="parameterNumber">The parameter number</param>
        /// <param name="parameterType">The type of the value</param>
        /// <param name="value">The new value</param>
        public static void SetParameterValue(GMASGroupTargetModel gmasTargetModel, int arrIndex, int parameterNumber, Type parameterType, object value)
        {
            if (gmasTargetModel != null && gmasTargetModel.Communication != null)
            {
                MMCGroupAxis group = gmasTargetModel.MmcGroup;
                if (group != null)
                {
                    GMASCommunicationTCP gmasComTcp = gmasTargetModel.Communication as GMASCommunicationTCP;
                    if (gmasComTcp != null && gmasComTcp.IsOnline())
                    {
                        if (parameterType == typeof(uint) || parameterType == typeof(int) || parameterType.IsEnum || parameterType == typeof(long))
                        {
                            var val = Convert.ToInt32(value);
                            gmasComTcp.SetBoolParameterBase(group, val, (uint)parameterNumber, arrIndex);
                        }
                        else if (parameterType == typeof(double))
                        {
                            var val = Convert.ToDouble(value);
                            gmasComTcp.SetParameterBase(group, val, (uint)parameterNumber, arrIndex);
                        }
                    }
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// gets the gmas parameter value if it exists in the drive
        /// </summary>
        /// <param name="groupParametersName">The required group parameter name</param>
        /// <param name="paramName">The full name of the parameter</param>
        /// <param name="val">will be set to the value of the param</param>
        /// <returns> if the param was found in the drive</returns>
        public bool GetValueByFullName(string groupParametersName, string paramName, ref object val)
        {
            GroupTypeAndParametersContainer groupParams;
            UploadedParameterBase upParam;
            if (this.Parameters.TryGetValue(groupParametersName, out groupParams)
                && groupParams.Parameters.TryGetValue(paramName, out upParam))
            {
                // The entry is read through the indexer again, so upParam is not used. An array
                // entry gives back its whole index-to-value dictionary, not one value.
                if (groupParams.Parameters[paramName].IsArray)
                {
                    val = ((UploadedParameterArray)groupParams.Parameters[paramName]).Values;
                }
                else
                {
                    val = ((UploadedParameterSingle)groupParams.Parameters[paramName]).Value;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the value of the given param or creates a new entry if non exists
        /// </summary>
        /// <param name="groupParametersName">The required group parameter name</param>
        /// <param name="paramName">The full name of the parameter</param>
        /// <param name="val">the new value</param>
        /// <returns> if the param was found in the drive</returns>
        public bool UpdateParamByFullName(string groupParametersName, string paramName, object val)
        {
            GroupTypeAndParametersContainer groupParams;
            UploadedParameterBase upParam;

            // If group found
            if (this.Parameters.TryGetValue(groupParametersName, out groupParams))
            {
                // If the parameter found
                if (this.Parameters.TryGetValue(groupParametersName, out groupParams)
                    && groupParams.Parameters.TryGetValue(paramName, out upParam))
                {
                    // Set the new value
                    ((UploadedParameterSingle)groupParams.Parameters[paramName]).Value = val;

                    Log.Debug("New value Group-" + groupParametersName + "  Name-" + paramName + "=" + val);

                    // True means an existing entry was overwritten. In that case no update event
                    // is raised.
                    return true; 
                }
                
                // Need just to add the new parameter
            }
            else
            {
                // An unknown group is created and always marked as an Axis group.
                groupParams = new GroupTypeAndParametersContainer { Parameters = new Dictionary<string, UploadedParameterBase>(), ParametersGroupType = ParametersGroupType.Axis };
                this.Parameters.Add(groupParametersName, groupParams);
            }

            var upParamSingle = new UploadedParameterSingle { Value = val };
            // A new entry is added only when the name is absent, so Add cannot hit a duplicate key
            // here.
            groupParams.Parameters.Add(paramName, upParamSingle);

            int arrIndex = 0;
            if (this.parameterUpdatedEvent != null)
            {
                // For a newly added entry OldValue is set to the new value, because there is no
                // earlier one.
                var arg = new ParameterChangedEventArgs(paramName, arrIndex, val) { OldValue = val };
                this.parameterUpdatedEvent(this, arg);
            }

            Log.Debug("Add value Group-" + groupParametersName + "  Name-" + paramName + "=" + val);

            // False means a new entry was added, not that the call failed.
            return false;
        }

        /// <summary>
        /// Update or Add new parameter
        /// </summary>
        /// <param name="groupParametersName">The group name</param>
        /// <param name="paramName">The pramater name</param>
        /// <param name="val">The value</param>
        /// <param name="param">param object value</param>
        /// <param name="targetType">The targte type</param>
        /// <returns>Reference of the existed node</returns>
        public bool UpdateParamByFullName(string groupParametersName, string paramName, object val, MaestroParameter param, TargetType targetType)
        {
            GroupTypeAndParametersContainer groupParams;
            UploadedParameterBase upParam;

            // If group found
            if (this.Parameters.TryGetValue(groupParametersName, out groupParams))
            {
                // If the parameter found
                if (this.Parameters.TryGetValue(groupParametersName, out groupParams)
                    && groupParams.Parameters.TryGetValue(paramName, out upParam))
                {
                    // Set the new value
                    if (upParam.IsArray)
                    {
                        ((UploadedParameterArray)groupParams.Parameters[paramName]).Values = (Dictionary<int, object>)val;
                    }
                    else
                    {
                        ((UploadedParameterSingle)groupParams.Parameters[paramName]).Value = val;
                    }

                    Log.Debug("New value Group-" + groupParametersName + "  Name-" + paramName);

                    return true;
                }
                // Need just to add the new parameter
            }
            else
            {
                groupParams = new GroupTypeAndParametersContainer { Parameters = new Dictionary<string, UploadedParameterBase>() };
                // The group type for a new group comes from the target type. Controller targets
                // become Global, Group targets become Vector, and every other target becomes Axis.
                switch (targetType)
                {
                    case TargetType.GMAS:
                    case TargetType.GMASCAN:
                    case TargetType.PMAS:
                    case TargetType.PMASCAN:
                        groupParams.ParametersGroupType = ParametersGroupType.Global;
                        break;
                    case TargetType.Group:
                        groupParams.ParametersGroupType = ParametersGroupType.Vector;
                        break;
                    default:
                        groupParams.ParametersGroupType = ParametersGroupType.Axis;
                        break;
                }

                this.Parameters.Add(groupParametersName, groupParams);
            }

            // param must not be null on this path. ArraySize above 1 stores an array entry, and
            // the value must then be the index-to-value dictionary.
            if (param.ArraySize > 1)
            {
                // The last argument is ArraySize - 1. For example, ArraySize 4 passes 3.
                UploadedParameterArray upParamArray = new UploadedParameterArray(param.ParameterName, param.eNumNumber, (Dictionary<int, object>)val, param.ArraySize - 1);
                groupParams.Parameters.Add(paramName, upParamArray);

                int arrIndex = 0;
                if (this.parameterUpdatedEvent != null)
                {
                    var arg = new ParameterChangedEventArgs(paramName, arrIndex, val) { OldValue = val };
                    this.parameterUpdatedEvent(this, arg);
                }

                Log.Debug("Add value Group-" + groupParametersName + "  Name-" + paramName);
            }
            else
            {
                var upParamSingle = new UploadedParameterSingle { Value = val };
                groupParams.Parameters.Add(paramName, upParamSingle);

                int arrIndex = 0;
                if (this.parameterUpdatedEvent != null)
                {
                    var arg = new ParameterChangedEventArgs(paramName, arrIndex, val) { OldValue = val };
                    this.parameterUpdatedEvent(this, arg);
                }

                Log.Debug("Add value Group-" + groupParametersName + "  Name-" + paramName + "=" + val);
            }

            return false;
        }

        /// <summary>
        /// Updates the value of the given param or creates a new entry if non exists
        /// </summary>
        /// <param name="groupParametersName">The required group parameter name</param>
        /// <param name="parameterNumber">the parameter number</param>
        /// <param name="arrIndex">param array idx</param>
        /// <param name="val">the new value</param>
        /// <returns> if the param was found in the drive</returns>
        public bool UpdateParamByFullName(string groupParametersName, uint parameterNumber, int arrIndex, object val)
        {
            GroupTypeAndParametersContainer groupParams;
            if (this.Parameters.TryGetValue(groupParametersName, out groupParams))
            {
                // The entry is matched by parameter number, not by name. If several entries share
                // a number, the first one in dictionary order is used.
                var upParam = groupParams.Parameters.Values.FirstOrDefault(param => param.ParamNum == parameterNumber);
                if (upParam != null)
                {
                    // -1 in the event arguments marks a single, non-array value.
                    int paramArrIndex = -1;

                    if (upParam.IsArray)
                    {
                        var upParamArray = upParam as UploadedParameterArray;
                        // arrIndex is zero-based but the array values are keyed from 1, hence the
                        // +1. For example, arrIndex 0 writes key 1.
                        upParamArray.Values[arrIndex + 1] = val;
                        paramArrIndex = arrIndex;
                    }
                    else
                    {
                        (upParam as UploadedParameterSingle).Value = val;
                    }

                    if (this.parameterChangedEvent != null)
                    {
                        // Unlike the name-based overloads, this raises the changed event, not the
                        // updated event.
                        this.parameterChangedEvent(this, new GmasParameterConatinerChangedEventArgs { GroupName = groupParametersName, NewValue = val, ParameterArrIndex = paramArrIndex, ParameterName = upParam.ParameterName });
                    }

                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Clears all the parameters in the container
        /// </summary>
        /// <param name="onConnect">if true then the event argument on connect will be set to true, in use for when the session is being loaded</param>
        public void ClearAll(bool onConnect = false)
        {
            // The groups themselves are dropped, not just their contents. AllLoaded is left
            // unchanged here, unlike ClearGroup.
            this.Parameters.Clear();

            if (this.parametersCleared != null)
            {
                this.parametersCleared(this, new ClearGmasParametersEventArgs { OnConnect = onConnect });
            }
        }

        /// <summary>
        /// Clears all the parameters included in the requested group in the container
        /// </summary>
        /// <param name="groupName">The name of the goup to remove the parameters from</param>
        /// <returns> if operation succeeded</returns>
        public bool ClearGroup(string groupName)
        {
            GroupTypeAndParametersContainer groupParams;
            if (this.Parameters.TryGetValue(groupName, out groupParams))
            {
                // The group is kept but emptied. Setting AllLoaded to false raises no event,
                // because OnAllLoaded fires only on true.
                groupParams.Parameters.Clear();
                this.AllLoaded = false;

                if (this.groupParametersChanged != null)
                {
                    this.groupParametersChanged(this, new GmasGroupParameterContainerChangedEventArgs { GroupName = groupName });
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the param is contained in the parameters
        /// </summary>
        /// <param name="groupParametersName">The Group where that param is needed</param>
        /// <param name="fullParamName">The full param description</param>
        /// <returns>True if the parameter exists</returns>
        public bool Contains(string groupParametersName, string fullParamName)
        {
            // The value found is thrown away. Only the found flag matters here.
            object val = new Unknown();
            return this.GetValueByFullName(groupParametersName, fullParamName, ref val);
        }

        /// <summary>
        /// Determines whether at leat one of the param is contained in the parameters
        /// </summary>
        /// <param name="groupParametersName">The Group where that param is needed</param>
        /// <param name="fullParamNames">The full param description</param>
        /// <returns>True if the parameter exists</returns>
        public bool ContainsAtLeastOne(string groupParametersName, List<string> fullParamNames)
        {
            if (fullParamNames == null)
            {
                return false;
            }

            foreach (var fullParamName in fullParamNames)
            {
                if (this.Contains(groupParametersName, fullParamName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the param from the container
        /// </summary>
        /// <param name="groupParametersName">The group of the param to remove</param>
        /// <param name="paramName">The full param description</param>
        /// <param name="isSilent"> if true no event will be raised, otherwise will an update event will be raised</param>
        public void RemoveByFullName(string groupParametersName, string paramName, bool isSilent = false)
        {
            // Contains has already confirmed that the group and the entry exist, so the lookups
            // below succeed.
            if (this.Contains(groupParametersName, paramName))
            {
                GroupTypeAndParametersContainer groupParams;
                Parameters.TryGetValue(groupParametersName, out groupParams);
                if (groupParams != null)
                {
                    object val;
                    if (groupParams.Parameters[paramName].IsArray)
                    {
                        val = ((UploadedParameterArray)groupParams.Parameters[paramName]).Values;
                    }
                    else
                    {
                        val = ((UploadedParameterSingle)groupParams.Parameters[paramName]).Value;
                    }

                    // The old value is read before removal so that it can be passed as OldValue to
                    // listeners.
                    this.Remove(groupParametersName, paramName);
                
                    // isSilent suppresses only the updated event. The removed event is always
                    // raised.
                    if (this.parameterUpdatedEvent != null && !isSilent)
                    {
                        this.parameterUpdatedEvent(this, new ParameterChangedEventArgs(paramName, 0, null) { OldValue = val });
                    }

                    if (this.parameterRemovedEvent != null)
                    {
                        this.parameterRemovedEvent(this, new ParameterChangedEventArgs(paramName, 0, null) { OldValue = val });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the param from the container
        /// </summary>
        /// <param name="groupParametersName">The group of the param to remove</param>
        /// <param name="paramName">The full param description</param>
        /// <returns>True if the parameter was removed</returns>
        public bool Remove(string groupParametersName, string paramName)
        {
            GroupTypeAndParametersContainer groupParams;
            UploadedParameterBase upParam;

            if (this.Parameters.TryGetValue(groupParametersName, out groupParams) && groupParams.Parameters.TryGetValue(paramName, out upParam))
            {
                groupParams.Parameters.Remove(paramName);
                return true;
            }

            return false;
        }
        #endregion
    }
}
