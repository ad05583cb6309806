/*
 * Tool model for the application tools pages. It holds the cogging compensation models and a
 * recording setup shared by the pages, and takes this tool's settings from the application-wide
 * settings dictionary. ApplyAll checks the ECAM table page first: CanApplyEcamTable may ask the
 * user and clear RM on the drive before those page changes go out. The remaining changes then go
 * to the base apply. Bitwise parameters are refreshed only when the selected drive is absent,
 * disconnected, or at least at the ECAM follower firmware version.
 */
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.ApplicationTools.Model.Properties;
using SyreLio.Core;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using System;
using System.Windows.Forms;

namespace SyreLio.ApplicationTools.Model
{
    public class ApplicationToolsToolModel : ParametersToolModelWithPages
    {
        #region Private
        /// <summary>
        /// Cogging state that CoggingPageModel reads and replaces through the CoggingModel
        /// property.
        /// </summary>
        private CoggingModel _coggingModel;
        private CoggingDataModel _coggingData;
        /// <summary>
        /// Backing field for PrevRecordingSetup; this class only stores and returns it.
        /// </summary>
        RecordingSetup _recordingSetup;
        /// <summary>
        /// Cached settings, filled lazily by the SettingsModel getter.
        /// </summary>
        private ApplicationToolsSettingsModel _settingsModel;
        #endregion

        #region Properties
        public CoggingModel CoggingModel 
        { 
            get
            {
                return _coggingModel;
            }
             set 
            {
            _coggingModel = value;
            }            
        }

        public CoggingDataModel CoggingData
        {
            get
            {
                return _coggingData;
            }
            set
            {
                _coggingData = value;
            }
        }

        public RecordingSetup PrevRecordingSetup
        {
            get
            {
                return _recordingSetup;
            }
            set
            {
                _recordingSetup = value;
            }
        }
        #endregion
        #region Override

        public override string IdlePagesParamName
        {
            get { return "ZI[20]"; }
        }

        public override String HelpKey
        {
            get
            {
                // A floating tool window has its own help key; otherwise the generic tool key is
                // returned.
                if (IsFloating)
                {
                    return "FloatingApplicationToolsToolModel";
                }
                return "ApplicaionToolsToolModel";
            }
        }

        protected override void UpdateBitwiseParams()
        {
            // The base refresh is skipped only for a connected drive whose firmware main version
            // is below NotationConventions.ECAM_FollowerFirmwareVersion. With no drive selected,
            // or a disconnected one, the base update still runs.
            if ((SelectedDrive == null) || (!SelectedDrive.Connected) || SelectedDrive.FirmwareMainVersion >= NotationConventions.ECAM_FollowerFirmwareVersion)
            {
                base.UpdateBitwiseParams();
            }
        }


        public override ToolSettingsModel SettingsModel
        {
            get
            {
                // Resolved once per instance. The application-wide dictionary is keyed by this
                // tool's ID, so another instance with the same ID gets the same settings object
                // from it.
                if (_settingsModel == null)
                {
                    SettingsModel appSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel;

                    if (appSettingsModel.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = appSettingsModel.ToolSettings[ID] as ApplicationToolsSettingsModel;
                    }
                    //new tool wisout settings model
                    else
                    {
                        // A tool with no stored entry gets a fresh model. It is registered in the
                        // dictionary so later lookups by this ID find it.
                        _settingsModel = new ApplicationToolsSettingsModel();
                        appSettingsModel.ToolSettings[ID] = _settingsModel;
                    }

                    // An empty or whitespace path, as in a freshly created model, is filled from
                    // the user files settings through ResetFolders.
                    if (string.IsNullOrWhiteSpace(_settingsModel.LoadSavePath))
                    {
                        _settingsModel.ResetFolders(appSettingsModel.UserFilesSettings);
                    }
                }

                return _settingsModel;
            }

            set
            {
                // The as-cast stores null for any other settings type, so the next get looks the
                // settings up again.
                _settingsModel = value as ApplicationToolsSettingsModel;
            }
        }
        #endregion

        public override void ApplyAll()
        {
            // The ECAM table page is handled before the base apply so its changes pass the RM
            // check. If the user declines or RM cannot be cleared, the method returns and nothing
            // at all is applied.
            ApplicationToolsPageModel ecamConfigPage = PageDictionary["EcamTableConfiguration"] as ApplicationToolsPageModel;

            if ((ecamConfigPage != null) && (ecamConfigPage.ParamsNames != null) && 
                ChangedParams.ContainsAtLeastOne(ecamConfigPage.ParamsNames))
            {
                if (!CanApplyEcamTable(true))
                {
                    return;
                }

                // Sends only the ECAM page's changed parameters; the base ApplyAll afterwards
                // handles the remaining changes.
                ecamConfigPage.ApplyChangedParams();
            }

            base.ApplyAll();
        }

        /// <summary>
        /// Returns true when the ECAM table may be sent. Something happens only when the selected
        /// drive's motor is enabled and its RM reads 1: the user may be asked, and then RM=0 is
        /// sent. Example: with checkChangedParams true and the tool's RM at 0, no question is
        /// asked, but RM=0 is still sent. A send failure returns false.
        /// </summary>
        public bool CanApplyEcamTable(bool checkChangedParams)
        {
            //If target motor is enabled and RM (DSPL[32]) param is 1 (indicating follower motor) we will warn the user (message) before applying (in emulation)
            if ((SelectedDrive != null) && SelectedDrive.CurrentStatus.MotorIsEnabled && (SelectedDrive.GetBestParamValueAsInteger("RM") == 1))
            {
                // With checkChangedParams false the question is always asked; with true it is
                // asked only if the tool's own value for RM is also 1.
                if (!checkChangedParams || (GetBestParamValueAsInteger("RM") == 1))
                {
                    if (MessagePanel.ShowQuestionMessagePanel(Resources.EcamEnableTitle, Resources.EcamEnableMessage, MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return false;
                    }
                }

                //Send RM 0
                if (!SendParamCheckErr("RM", 0, false))
                {
                    return false;
                }
            }

            // Reached when no drive is selected, the motor is disabled, the drive's RM is not 1,
            // or RM was cleared successfully.
            return true;
        }
    }
}
