/*
 * Gives the motion views a shared base of drive commands and XML persistence of a target's motion
 * parameters. The constructor creates one instance of each drive command, so every derived view
 * model exposes the same bindable set; each property has a setter, so a subclass can swap one out.
 * PathState remembers the workspace's "Targets" folder, and CheckPathState lets a caller notice
 * when the workspace moves. SaveMotionModel and LoadMotionModel write and read a MotionModel file
 * for a single-axis target and report serializer errors through the error dispatching service.
 * MultiMotionViewModel adds the multi-axes tool model and leaves workspace save and load to
 * subclasses.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Action;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Command.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Target.Model;

using DraleLix.Common.EASComponents;
using DraleLix.GMAS.MMCLibDotNET;

using SyreLio.Core.Model;

using SyreLio.Tools.Model.Drive;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;
using SyreLio.Communication.Drive;
using SyreLio.Core.UI.WPF.ViewModel;
using SyreLio.View.Model.Properties;

namespace SyreLio.View.Model.Common
{
    /// <summary>
    /// base class for DirectMotionView and MultiMotionView
    /// </summary>
    public abstract class MotionViewModel
    {
        #region Ctor

        /// <summary>
        /// MainModel.Instance.Workspace must already be set before construction, because the
        /// PathState initializer reads its Path.
        /// </summary>
        public MotionViewModel()
        {
            DriveHomeDS402Command = new DriveHomeDS402Command();
            DriveOnOffCommand = new DriveOnOffCommand();
            DriveMoveAbsolute1 = new DriveMoveAbsolute1();
            DriveMoveAbsolute2 = new DriveMoveAbsolute2();
            DriveStopRepetitiveCommand = new DriveStopRepetitiveCommand();
            DriveMoveRelativeRight = new DriveMoveRelativeRight();
            DriveMoveRelativeLeft = new DriveMoveRelativeLeft();
            StopJoggingRunHeldRight = new StopJoggingRunHeldRight();
            StopJoggingRunHeldLeft = new StopJoggingRunHeldLeft();
            DriveStopCommand = new DriveStopCommand();
            DriveHomingCommand = new DriveHomingCommand();
            DriveSetUnitModeCommand = new DriveSetUnitModeCommand();
            DriveSeeErrorCommand = new DriveSeeErrorCommand();
        }
        #endregion

        #region Fields

        public const string MOTION_MODEL_FOLDER = "MotionModel";

        public bool IsActive;

        /// <summary>
        /// Built as the workspace file's directory plus "/Targets/", e.g. "D:\ws\a.wsp" gives
        /// "D:\ws/Targets/"; CheckPathState rebuilds the string the same way, so the two must stay
        /// identical.
        /// </summary>
        public string PathState = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "/Targets/";

        #endregion

        #region CommandsProperties

        /// <summary>
        /// DriveHomeDS402Command
        /// </summary>
        public ICommand DriveHomeDS402Command { get; set; }

        /// <summary>
        /// On/Off command
        /// </summary>
        public ICommand DriveOnOffCommand { get; set; }

        /// <summary>
        /// Move Absolute 1 command
        /// </summary>
        public ICommand DriveMoveAbsolute1 { get; set; }

        /// <summary>
        /// Move Absolute 2 command
        /// </summary>
        public ICommand DriveMoveAbsolute2 { get; set; }

        /// <summary>
        /// Stop command
        /// </summary>
        public ICommand DriveStopRepetitiveCommand { get; set; }

        /// <summary>
        /// Command Move Relative left
        /// </summary>
        public ICommand DriveMoveRelativeLeft { get; set; }

        /// <summary>
        /// Command Move Relative right
        /// </summary>
        public ICommand DriveMoveRelativeRight { get; set; }

        /// <summary>
        /// Command Move out left
        /// </summary>
        public ICommand StopJoggingRunHeldLeft { get; set; }

        /// <summary>
        /// Command Move out right
        /// </summary>
        public ICommand StopJoggingRunHeldRight { get; set; }

        /// <summary>
        /// Drive STOP command
        /// </summary>
        public ICommand DriveStopCommand { get; set; }

        /// <summary>
        /// Drive HOMING command
        /// </summary>
        public ICommand DriveHomingCommand { get; set; }

        /// <summary>
        /// Drive SET UNIT MODE command
        /// </summary>
        public ICommand DriveSetUnitModeCommand { get; set; }

        /// <summary>
        /// Drive SEE ERROR command
        /// </summary>
        public ICommand DriveSeeErrorCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Abstract pair with no caller in this base class; each derived view model supplies both
        /// the subscription and its removal.
        /// </summary>
        public abstract void RegisterToToolModelEvents();
        public abstract void UnregisterToToolModelEvents();

        /// <summary>
        /// Returns true only on the first call after the workspace folder changes, because it
        /// stores the new folder at once; later calls return false until the folder changes again.
        /// </summary>
        public bool CheckPathState()
        {
            if (this.PathState != Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "/Targets/")
            {
                this.PathState = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "/Targets/";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns without writing when the target has no MotionParameters or its Name is "None".
        /// </summary>
        public void SaveMotionModel(string path, SingleAxisTargetModel target)
        {
            if (target.MotionParameters == null || target.Name == "None")
                return;
            XmlSerializer serializer = new XmlSerializer(typeof(MotionModel));
            // Creates any missing folders on the path so that the StreamWriter can open the file,
            // which replaces any existing content.
            new FileInfo(path).Directory.Create();
            using (TextWriter writer = new StreamWriter(path))
            {
                try
                {
                    serializer.Serialize(writer, target.MotionParameters);
                }
                catch (Exception ex)
                {
                    // A serializer error is shown as a MultiAxesMotion message and not rethrown;
                    // only errors inside this try are handled here.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MultiAxesMotion, true, "MultiMotion", Resources.Save_motion_model, ex.Message);
                }
            }
        }

        /// <summary>
        /// A missing file leaves the target unchanged.
        /// </summary>
        public void LoadMotionModel(string path, SingleAxisTargetModel target)
        {
            if (!File.Exists(path))
                return;
            XmlSerializer serializer = new XmlSerializer(typeof(MotionModel));
            using (TextReader writer = new StreamReader(path))
            {
                try
                {
                    // Replaces the target's MotionParameters only when deserialization succeeds;
                    // on error the old value stays and a message is shown.
                    target.MotionParameters = (MotionModel)(serializer.Deserialize(writer));
                }
                catch (Exception ex)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MultiAxesMotion, true, "MultiMotion", Resources.Load_Motion_Model, ex.Message);
                }
            }
        }
        #endregion

        #region Events Handler

        /// <summary>
        /// Ignores events whose sender is not an AxisMotionToolModel or has no selected target.
        /// Otherwise it looks up the StopHomeDS402Action in the actions repository and runs it on
        /// that target.
        /// </summary>
        protected void _toolModel_HomeDS402StopEvent(object sender, EventArgs e)
        {
            var harmonicToolModel = sender as AxisMotionToolModel;
            if (harmonicToolModel == null || harmonicToolModel.SelectedTarget == null) { return; }
            var action = ActionsRepository.Instance.GetIAction(typeof(StopHomeDS402Action)) as IActionBaseExt<TargetModel>;
            action.Execute(harmonicToolModel.SelectedTarget);
        }
        #endregion
    }

    /// <summary>
    /// base class for the multi motion view models
    /// </summary>
    public abstract class MultiMotionViewModel : MotionViewModel
    {
        /// <summary>
        /// A plain backing field with no change notification, so bindings do not see later
        /// assignments.
        /// </summary>
        private MultiAxesMotionBaseToolModel _motionToolModel;
        public MultiAxesMotionBaseToolModel MotionToolModel
        {
            get { return this._motionToolModel; }
            set { this._motionToolModel = value; }
        }

        /// <summary>
        /// Method checks if selected axes number changed -> updating panel UI
        /// </summary>
        public void SetColumnsInPanel()
        {
            // Hands the column reset to the repository's ResetNumOfAxisAction, passing the current
            // MotionToolModel.
            var action = ActionsRepository.Instance.GetIAction(typeof(ResetNumOfAxisAction)) as IActionBaseExt<IToolModel>;
            action.Execute(this.MotionToolModel);
        }

        /// <summary>
        /// save data of a selected target
        /// </summary>
        /// <param name="target">target model</param>
        /// <param name="path">target's path reference</param>
        public abstract void SaveInWs(TargetModel target, string path, bool isDefaultSave = true);

        /// <summary>
        /// read data from the workspace file for a selected target
        /// </summary>
        /// <param name="path">target's path reference</param>
        public abstract void GetFromWs(string path);

    }
}
