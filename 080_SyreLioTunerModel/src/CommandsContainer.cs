/*
 * Holds drive parameters for one SingleAxisTargetModel and moves their values between this local
 * store and the drive. Single reads and sends go through Target and succeed only when Target is
 * set and connected; local values can be set without it. The batch methods walk every (name,
 * index) key of Params, build "NAME" or "NAME[index]", and record each outcome in four name sets.
 * Failures are reported through ErrorDispatchingService after ProgressAccessor, when set, is
 * notified.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace SyreLio.Tuner.Model
{
    using Core.UI.WPF.ProgressDialog;
    using SyreLio.Core.Model;
    using SyreLio.ErrorProcessing;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;

    public class CommandsContainer : ParametersContainer
    {
        /// <summary>
        /// The four sets hold full parameter names from the last batch run. The send sets are
        /// cleared when SendAllParametersToDrive starts and the read sets when ReadAllFromDrive
        /// starts, so each set reflects only the most recent run.
        /// </summary>
        private HashSet<string> _sendSucessfulParams = new HashSet<string>();
        private HashSet<string> _sendFailedParams = new HashSet<string>(); 
        private HashSet<string> _readSucessfulParams = new HashSet<string>();
        private HashSet<string> _readFailedParams = new HashSet<string>();

        public CommandsContainer() : base(false) { }

        #region Properties
        /// <summary>
        /// The setter replaces the whole set. The batch methods then clear and fill the newly
        /// assigned object, so a caller holding the old reference no longer sees updates.
        /// </summary>
        public HashSet<string> SendSucessfulParams
        {
            get { return _sendSucessfulParams; }
            set { _sendSucessfulParams = value; }
        }

        public HashSet<string> SendFailedParams
        {
            get { return _sendFailedParams; }
            set { _sendFailedParams = value; }
        }

        public HashSet<string> ReadSucessfulParams
        {
            get { return _readSucessfulParams; }
            set { _readSucessfulParams = value; }
        }

        public HashSet<string> ReadFailedParams
        {
            get { return _readFailedParams; }
            set { _readFailedParams = value; }
        }

        SingleAxisTargetModel target;
        public SingleAxisTargetModel Target
        {
            get { return target; }
            set { target = value; }
        }
        #endregion
        
        #region Properties

        /// <summary>
        /// The getter reports Target's firmware version, or "Default" when Target is null. It never
        /// reads the base value, so a value given to the setter is stored in the base class but is
        /// not returned here.
        /// </summary>
        public override string DeviceFirmwareVersion
        {
            get
            {
                if (Target != null)
                    return Target.FirmwareVersion;
                else
                    return "Default";
            }
            set
            {
                base.DeviceFirmwareVersion = value;
            }
        }

        public IProgressAccessor ProgressAccessor { get; set; }
        #endregion


        #region Methods
        /// <summary>
        /// Create the parameter with its default (unallocated) value.
        /// </summary>
        /// <param name="fullParamName">Command name</param>
        /// <returns>Is command set successfully</returns>
        public bool CreateWithDefaultValue(string fullParamName)
        {
            // The type lookup uses the name as passed, before upper-casing. The parse step only
            // serves as a validity check; its outputs are not used further.
            Type type = GetParamType(fullParamName);
            fullParamName = fullParamName.ToUpper();
            string splittedParamName;
            int splittedParamIndx;
            if (!ParseFullParamName(fullParamName, out splittedParamName, out splittedParamIndx))
                return false;
            // A parameter whose type resolves to Personality.Unknown is not created and false is
            // returned. Otherwise Activator.CreateInstance needs a public parameterless
            // constructor, which gives zero for numeric value types.
            if (type != (typeof(DraleLix.Common.EASComponents.Personality.Unknown)))
            {
                object tempObj = Activator.CreateInstance(type);
                UpdateParamByFullName(fullParamName, tempObj);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// using TargetModel's API to read parameter and update fileds.return is false when Target is not connected
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool ReadParameterFromDrive(string fullName, out string error)
        {
            // error stays empty when Target is missing or disconnected, so false with an empty
            // message means no drive call was made. Only a successful drive read updates the local
            // value.
            error = string.Empty;
            if (Target != null && Target.Connected)
            {
                object val;
                if (Target.GetValueOfParamByFullName(fullName, out val, out error, true))
                {
                    UpdateParamByFullName(fullName, val);
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Read from drive. return false when target is not connected
        /// </summary>
        /// <param name="name"></param>
        /// <param name="indx"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool ReadParameterFromDrive(string name, int indx, out string error)
        {
            error = string.Empty;
            if (Target != null && Target.Connected)
            {
                string fullName;
                // An index of 0 or below uses the bare name: ("KP", 1) becomes "KP[1]" while
                // ("TS", 0) stays "TS". The batch methods use the same rule, so the names they
                // record match.
                if (indx > 0)
                {
                    fullName = string.Format("{0}[{1}]", new object[] { name, indx });
                }
                else
                {
                    fullName = name;
                }

                return ReadParameterFromDrive(fullName, out error);
            }
            else
                return false;
        }

        /// <summary>
        /// Get command value as double
        /// </summary>
        /// <param name="fullName">Command name</param>
        /// <returns></returns>
        public double GetValueAsDouble(string fullName)
        {
            // Delegates to GetValueAsNumber and unboxes the result; the cast throws
            // InvalidCastException if the returned object is not a boxed double.
            return (double)GetValueAsNumber(fullName, typeof(double));
        }

        /// <summary>
        /// Get command value as int
        /// </summary>
        /// <param name="fullName">Command name</param>
        /// <returns></returns>
        public int GetValueAsInt(string fullName)
        {
            return (int)GetValueAsNumber(fullName, typeof(int));
        }

        /// <summary>
        /// Send to drive. return false when target is not connected
        /// </summary>
        /// <param name="fullName">Parameter full name</param>
        /// <param name="error">Error string</param>
        /// <param name="Val">Value to set before sending, if not null</param>
        /// <param name="refresh">Refresh flag</param>
        /// <returns></returns>
        public bool SendParameterToDrive(string fullName, out string error, object Val = null, bool refresh = false)
        {
            error = string.Empty;
            // A non-null Val is stored locally even when the drive is not connected, so the
            // container holds the new value although the call returns false.
            if (Val != null)
            {
                UpdateParamByFullName(fullName, Val);
            }
            if (Target != null && Target.Connected)
            {
                object val = null;
                // The value actually sent is read back from the container, so a failed local
                // lookup returns false without contacting the drive.
                if (GetValueByFullName(fullName, ref val))
                {
                    bool res = Target.SendParamCheckErr(fullName, val, out error, refresh, 1000);
                    if (res == false)
                        res = false;
                    return res;
                }
            }
            return false;
        }

        /// <summary>
        /// Send all prarms to drive. TargetModel must connect prior to this method.
        /// </summary>
        /// <param name="continueWithError">Is continue running if error occurs</param>
        /// <returns>Is send successfully</returns>
        public bool SendAllParametersToDrive(bool continueWithError = true)
        {
            // Connection is not checked here. With no connected Target, every SendParameterToDrive
            // call returns false, so every parameter ends up in the failed set with an empty
            // error.
            bool success = true;
            string error = string.Empty;
            // Keep the faild commands and their error.
            Dictionary<string, string> failedCommands = new Dictionary<string, string>();
            _sendSucessfulParams.Clear();
            _sendFailedParams.Clear();

            // Keys are (name, index) pairs; the loop runs over a list copy rather than enumerating
            // Params directly.
            List<KeyValuePair<string, int>> paramList = Params.Keys.ToList();
            foreach (KeyValuePair<string, int> param in paramList)
            {
                string name = param.Key;
                int indx = param.Value;
                string fullName;
                if (indx > 0)
                {
                    fullName = string.Format("{0}[{1}]", new object[] { name, indx });
                }
                else
                {
                    fullName = name;
                }
                if (!SendParameterToDrive(fullName, out error))
                {
                    _sendFailedParams.Add(fullName);
                    failedCommands.Add(fullName, error);
                    success = false;
                        // With continueWithError false, the loop stops at the first failure, and
                        // parameters after it appear in neither the successful nor the failed set.
                        if (continueWithError)
                            continue;
                        else
                            break;
                }
                _sendSucessfulParams.Add(fullName);
            }

            if (!success)
            {
                // A single failure shows the drive-command message with its name and error. More
                // than one failure shows one non-critical message listing each error text, or the
                // parameter name where the error is empty.
                if (failedCommands.Count == 1)
                {
                    if (ProgressAccessor != null) ProgressAccessor.BeforeHandleError();
                    ErrorDispatchingService.GetInstance().ShowDriveCommandErrorMessage(failedCommands.Keys.First(), failedCommands.Values.First());
                }
                else if(failedCommands.Count>1)
                {
                    if (ProgressAccessor != null) 
                    ProgressAccessor.BeforeHandleError();
                    // Example: failures {"KP[1]": "", "TS": "Bad value"} give "KP[1], Bad value".
                    string erroneousCommands = string.Join(", ", failedCommands.Select(item =>string.IsNullOrEmpty(item.Value)
                            ?
                            item.Key
                            : item.Value));
                    ErrorDispatchingService.GetInstance().ShowErrorMessage(MessageCategoryEnum.NonCritical, true, "ManyCommandsSendFailed", erroneousCommands);
                }
            }
            return success;
        }

        /// <summary>
        /// Read all commands from drive
        /// </summary>
        /// <param name="continueWithError">Is continue running if error occurs</param>
        /// <returns>Is read successfully</returns>
        public bool ReadAllFromDrive(bool continueWithError = true)
        {
            bool success = true;
            string error = string.Empty;
            // Keep the faild commands and their error.
            Dictionary<string, string> failedCommands = new Dictionary<string, string>();
            // The read sets are cleared before the connection check, so a call on a disconnected
            // Target leaves both sets empty, returns false and shows no message.
            _readFailedParams.Clear();
            _readSucessfulParams.Clear();

            if (Target != null && Target.Connected)
            {
                List<KeyValuePair<string, int>> paramList = Params.Keys.ToList();
                foreach (KeyValuePair<string, int> param in paramList)
                {
                    string name = param.Key;
                    int indx = param.Value;
                    string fullName;
                    if (indx > 0)
                    {
                        fullName = string.Format("{0}[{1}]", new object[] { name, indx });
                    }
                    else
                    {
                        fullName = name;
                    }
                    // The (name, index) overload rebuilds the same full name as fullName and
                    // re-checks the connection for each parameter.
                    if (!ReadParameterFromDrive(name, indx, out error))
                    {
                        _readFailedParams.Add(fullName);
                        failedCommands.Add(fullName, error);
                        success = false;
                        if (continueWithError)
                            continue;
                        else
                            break;
                    }
                    _readSucessfulParams.Add(fullName);

                }

                if (!success)
                {
                    if (failedCommands.Count == 1)
                    {
                        if (ProgressAccessor != null) ProgressAccessor.BeforeHandleError();
                        ErrorDispatchingService.GetInstance().ShowDriveCommandErrorMessage(failedCommands.Keys.First(), failedCommands.Values.First());
                    }
                    else if (failedCommands.Count > 1)
                    {
                        if (ProgressAccessor != null) 
                        ProgressAccessor.BeforeHandleError();
                        string erroneousCommands = string.Join(", ", failedCommands.Select(item => string.IsNullOrEmpty(item.Value)
                            ? 
                            item.Key
                            : item.Value));
                        ErrorDispatchingService.GetInstance().ShowErrorMessage(MessageCategoryEnum.NonCritical, true,
                            "ManyCommandsReadFailed", erroneousCommands);                        
                    }
                }
                return success;
            }
            else
                return false;
        }
        #endregion
    }
}
