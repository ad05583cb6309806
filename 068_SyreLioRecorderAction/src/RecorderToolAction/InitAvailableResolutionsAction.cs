/*
 * Builds the list of recording resolutions offered for the selected target and stores it in the
 * tool model's ResolutionList. Each entry pairs a display text with a number. Execute picks a path
 * by target type: drive targets read their sampling time from the drive itself, while GMAS and
 * PMAS targets derive it from a cycle time in microseconds. Both paths multiply the sampling time
 * by every entry of the shared RecorderGAPsList setting. They format the product in s, ms or µs,
 * using ResolutionsToString for the two larger units. The drive path may also write the RP[0]
 * parameter on a non-Platinum drive before it reads WS[29].
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class InitAvailableResolutionsAction : IActionBaseExt<Tuple<RecorderToolModel, IRecorderSettings>>
    {
        /// <summary>
        /// Timeout handed to the target model for each command sent by SendCommandCheckErr.
        /// </summary>
        protected readonly int Timeout = 500; //MILISEC. 

        #region IActionBaseExt<RecorderToolModel,IRecorderSettings> Members

        /// <summary>
        /// Item1 is the tool model with a selected target. Item2 may be null, and only the
        /// GMAS/PMAS path reads it. Target types in neither group leave ResolutionList untouched.
        /// </summary>
        public void Execute(Tuple<RecorderToolModel, IRecorderSettings> param)
        {
            var toolModel = param.Item1;
            IRecorderSettings recordingSettings = param.Item2;

            switch (toolModel.SelectedTarget.TargetType)
            {
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveNG:
                case TargetType.DrivePlatinum:
                case TargetType.DriveNGGMASHost:
                case TargetType.DriveSimpleIQGMASHost:
                    InitResolutionsDrive(toolModel);
                    break;

                case TargetType.GMAS:
                case TargetType.GMASCAN:
                case TargetType.PMAS:
                case TargetType.PMASCAN:
                    InitResolutionsGmas(toolModel, recordingSettings);
                    break;

                default:
                    break;
            }
        }

        public void Execute()
        {
            //Nothing to do intentionally
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Cycle time comes from the target's own parameters in Connect mode or when no settings
        /// were passed, and from the settings otherwise. Each GAP entry g gives g × cycle time
        /// microseconds. The stored value is that number after it was scaled to the unit shown, so
        /// its unit differs between entries.
        /// </summary>
        private void InitResolutionsGmas(RecorderToolModel toolModel, IRecorderSettings recordingSettings)
        {
            var resolutionsList = new BetterObservableCollection<StringDouble>();

            //init
            int index;
            // Unit suffix for the microsecond case: a micro sign followed by s.
            string resultString = string.Format("µ");
            resultString += "s";

            uint usCycleTime;
            if (toolModel.RecorderToolMode == RecorderToolMode.Connect || recordingSettings == null)
            {
                usCycleTime = toolModel.SelectedTarget.Parameters.CycleTime;
            }
            else
            {
                usCycleTime = recordingSettings.CycleTime;
            }

            // Microseconds to seconds, e.g. a cycle time of 100 gives 0.0001.
            double samplingTime = usCycleTime * 1e-06;
            
            // The sampling time is written back only in Connect and Ngp modes; other modes just
            // get a new list.
            if (toolModel.RecorderToolMode == RecorderToolMode.Connect || toolModel.RecorderToolMode == RecorderToolMode.Ngp)
            {
                toolModel.RecordingSetups[toolModel.SelectedTarget].SamplingTime = samplingTime;
            }

            int gapListLength = EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList.Count;

            for (index = 0; index < gapListLength; index++)
            {
                // Back to microseconds: with 0.0001 s and a GAP of 50 this is 5000.
                double supportableResolution = samplingTime * EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[index] * 1e+06;
                
                var displatValue = supportableResolution.ToString("F0");
                
                // Thresholds are strict, so exactly 1000 µs stays "1000 µs" and only values above
                // it move to ms. For example 5000 becomes 5 and shows as "5 ms". Values over
                // 1,000,000 µs are shown in seconds.
                if ((supportableResolution / 1e+06) > 1)
                {
                    supportableResolution /= 1e+06;
                    displatValue = ResolutionsToString(supportableResolution) + " s";
                }
                else if ((supportableResolution / 1000.0) > 1)
                {
                    supportableResolution /= 1000.0;
                    displatValue = ResolutionsToString(supportableResolution) + " ms";
                }
                else
                {
                    // Microsecond values keep the whole-number text formed before the checks.
                    displatValue = displatValue + " " + resultString;
                }
            
                var res = new StringDouble{DisplayValue = displatValue, value = supportableResolution};                

                resolutionsList.Add(res);

           }
           toolModel.ResolutionList = resolutionsList;
        }

        /// <summary>
        /// Runs only if a sampling time could be obtained for a single-axis target. It fills the
        /// list only if RecordingSetups has an entry for the selected target; with no entry an
        /// empty list is still assigned. Unlike the GMAS path, each entry's value is the GAP
        /// itself, while the display text shows the resulting time.
        /// </summary>
        private void InitResolutionsDrive(RecorderToolModel toolModel)
        {
            var resolutionsList = new BetterObservableCollection<StringDouble>();

            var resultString = string.Format("µ");
            // Micro sign joined to the localized seconds text, used as the µs label.
            resultString += Properties.Resources.Sec_point_txt;

            int gapListLength = EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList.Count;

            var display = new string[gapListLength];
            double samplingTime;
            
            if (GetDriveSamplingTime(toolModel, out samplingTime))
            {
                if (toolModel.RecordingSetups.ContainsKey(toolModel.SelectedTarget))
                {
                    // Sampling time is stored first, because the loop below reads it back from the
                    // setup.
                    toolModel.RecordingSetups[toolModel.SelectedTarget].SamplingTime = samplingTime;
                    for (int index = 0; index < gapListLength; index++)
                    {
                        var supportableResolution = Convert.ToDouble(EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[index]);
                        double x1000 = 1000000.0;

                        // Seconds times GAP times 1,000,000 gives microseconds. With the 5e-05
                        // default and a GAP of 100 this is 5000, shown as "5" plus the localized
                        // ms text.
                        double SupportTime = (toolModel.RecordingSetups[toolModel.SelectedTarget].SamplingTime * supportableResolution * x1000);
                        string str = SupportTime.ToString("F0");
                        if ((SupportTime / 1000000.0) > 1) {
                            SupportTime /= 1000000;
                            str = ResolutionsToString(SupportTime) + " " + Properties.Resources.Sec_point_txt;
                        }
                        else if ((SupportTime / 1000.0) > 1)
                        {
                            SupportTime /= 1000;
                            str = ResolutionsToString(SupportTime) + " " + Properties.Resources.Msec_point_txt;

                        }
                        else {
                            str = str + " " + resultString;
                        }
                        display[index] = str;
                        // The value is the raw GAP, e.g. 100, not the scaled time.
                        var res = new StringDouble { DisplayValue = str, value = (double)EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.RecorderGAPsList[index] };
                        
                        resolutionsList.Add(res);
                    }
                }
                toolModel.ResolutionList = resolutionsList;
            }
        }


        /// <summary>
        /// Returns the number with no decimals when it lies within 0.01 of an integer, and with one
        /// decimal when ten times it lies within 0.01 of an integer. Otherwise it uses two
        /// decimals. For example 5.004 gives "5", 2.5 gives "2.5" and 1.234 gives "1.23".
        /// </summary>
        private string ResolutionsToString(double res)
        {
            //round 2 decimal places
            if (Math.Abs(Math.Round(res) - res) < 0.01)
            {
                return res.ToString("F0");
            }
            if (Math.Abs(Math.Round(res * 10) - res * 10) < 0.01)
            {
                return res.ToString("F1");
            }
            return res.ToString("F2");            
        }

        /// <summary>
        /// Starts from a fallback of 5e-05 s. If the selected target is not a
        /// SingleAxisTargetModel, the error is shown and false is returned, so InitResolutionsDrive
        /// assigns no list. Otherwise the time read by GetSamplingTime is taken and true is
        /// returned.
        /// </summary>
        private bool GetDriveSamplingTime(RecorderToolModel toolModel, out double samplingTime)
        {
            samplingTime = 5e-05;
            var targetModel = toolModel.SelectedTarget as SingleAxisTargetModel;

            if (targetModel == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                            MessageCategoryEnum.Error, true,
                            "availableResolutionsInitializationTarget", new string[0]);
                return false;
            }

            GetSamplingTime(toolModel, out samplingTime);           

            return true;
        }

        /// <summary>
        /// Reads the drive sampling period from WS[29] in microseconds and converts it to seconds.
        /// A reading outside 1 to 1000 is replaced by 5e-05 and false is returned. Any exception
        /// also yields 5e-05, but with true.
        /// </summary>
        private bool GetSamplingTime(RecorderToolModel toolModel, out double ts)
        {
            var targetModel = toolModel.SelectedTarget as SingleAxisTargetModel;
            try
            {
                // On non-Platinum drives RP[0] is first brought to 0 when ZeroRP0 is set and to 1
                // otherwise. The assignment is sent only when the current value differs.
                if (!targetModel.IsPlatinumDrive())
                {
                    string resp;
                    if (toolModel.ZeroRP0)
                    {
                        int rp0 = targetModel.GetValueOfParamAsInteger("RP[0]", false);
                        if (rp0 != 0)
                        {
                            SendCommandCheckErr(targetModel, "RP[0]=0", out resp);
                        }
                    }
                    else
                    {
                        int rp0 = targetModel.GetValueOfParamAsInteger("RP[0]", false);
                        if (rp0 != 1)
                        {
                            SendCommandCheckErr(targetModel, "RP[0]=1", out resp);
                        }
                    }
                }

                ts = targetModel.GetValueOfParamAsDouble("WS[29]", true);

                if(ts < 1.0 || ts > 1000.0)
                {
                    ts = 5e-05;
                    return false;
                }
                // e.g. a reading of 50 becomes 5e-05 s.
                ts *= 1e-06;
            }
            catch (Exception)
            {
                ts = 5e-05; 
                //Drive without this command
            }
            return true;
        }

        /// <summary>
        /// Returns false without sending when the target is disconnected, leaving respond empty.
        /// Otherwise it sends the command with the class Timeout and shows any non-empty error text
        /// through RaiseError. The target's status is returned either way.
        /// </summary>
        private bool SendCommandCheckErr(SingleAxisTargetModel targetModel, string command, out string respond)
        {
            respond = string.Empty;
            string error;

            if (!targetModel.Connected)
            {
                return false;
            }

            var status = targetModel.SendCommandCheckErr(command, out respond, out error, Timeout);

            if (!error.Equals(string.Empty))
            {
                RaiseError(command, error);
            }

            return status;
        }

        /// <summary>
        /// Shows the failing command and the drive's error text as arguments of the
        /// availableResolutionsInitializationSamplingTime message.
        /// </summary>
        private void RaiseError(string output, string error)
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(
                MessageCategoryEnum.Error, true,
                "availableResolutionsInitializationSamplingTime", new[] { output, error });
        }

        #endregion
    }
}
