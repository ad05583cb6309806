/*
 * Connects the axis motion panel's buttons and sine-test controls to a tuner axis motion tool
 * model and the selected single-axis drive. Assigning MotionToolModel subscribes to that model's
 * property, target-selection and sine-reset events, and those handlers keep the unit mode, tuner
 * state, yaw-injection flag and sine command text in step with the model. OperationModeConfig
 * picks which control loop (current, velocity or position) the model should run in. Most motion
 * commands follow one pattern: write a parameter set into the drive model, start a motion action
 * on the selected target, then undo any Shift-key low-speed override. MotionToolModel must be
 * assigned before OperationModeConfig changes or any command runs, because these paths use it
 * without a null check.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.SineTester;
using SyreLio.Tuner.Model;
using SyreLio.Target.Model;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Tools.Command;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.Model;
using SyreLio.Tools.Command.Drive;
using SyreLio.ErrorProcessing;

namespace SyreLio.Tuner.ViewModel
{
  public class AxisMotionVM : System.ComponentModel.INotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// The tool model whose events this view model listens to and whose SelectedTarget receives
    /// every drive action.
    /// </summary>
    private TunerAxisMotionToolModel _motionToolModel;
    private OperationModeEnum _operationModeConfig;
    /// <summary>
    /// Set to true only while MotionModel_PropertyChange copies the model's SineCommand into
    /// IsInjectionReferenceIsYaw, so that setter does not write the value back to the model.
    /// </summary>
    private bool _setInjectionByModel;
    private bool _isInjectionReferenceIsYaw;
    private bool _isHasYawOption;
    #endregion // Fields

    #region Properties
    public TunerAxisMotionToolModel MotionToolModel
    {
      get { return _motionToolModel; }
      set
      {
        if (_motionToolModel != value)
        {
          // Handlers are detached from the outgoing model first, so events from a model that is no
          // longer shown stop updating this view model.
          if (_motionToolModel != null)
          {
            _motionToolModel.PropertyChanged -= MotionModel_PropertyChange;
            _motionToolModel.SelectedTargetChanged -= MotionToolModel_SelectedTargetChanged;
            _motionToolModel.ResetSineEvent -= MotionToolModel_ResetSineEvent;
          }

          _motionToolModel = value;

          if (_motionToolModel != null)
          {
            // This runs before the handlers are attached, so the UnitMode write it makes is not
            // checked by MotionModel_PropertyChange for the new model.
            SetMotionUnitMode();
            _motionToolModel.PropertyChanged += MotionModel_PropertyChange;
            _motionToolModel.SelectedTargetChanged += MotionToolModel_SelectedTargetChanged;
            _motionToolModel.ResetSineEvent += MotionToolModel_ResetSineEvent;
          }

          RaisePropertyChanged("MotionToolModel");
        }
      }
    }

    public OperationModeEnum OperationModeConfig
    {
      get { return _operationModeConfig; }
      set
      {
        if (_operationModeConfig != value)
        {
          _operationModeConfig = value;
          // Any change of operation mode immediately rewrites the model's UnitMode through the
          // same mapping that model assignment uses.
          SetMotionUnitMode();
          RaisePropertyChanged("OperationModeConfig");
        }
      }
    }

    public bool IsInjectionReferenceIsYaw
    {
      get { return _isInjectionReferenceIsYaw; }
      set
      {
        if (_isInjectionReferenceIsYaw != value)
        {
          _isInjectionReferenceIsYaw = value;
          RaisePropertyChanged("IsInjectionReferenceIsYaw");

          // Only a change made from the view reaches the model, and only on a gantry master. Off a
          // gantry master the flag changes but SineCommand stays as it is.
          if (!_setInjectionByModel)
          {
            if (MotionToolModel.IsGantryMaster)
            {
              // Checked selects Yaw and cleared selects Position, so clearing the flag never
              // selects Velocity.
              if (_isInjectionReferenceIsYaw)
                MotionToolModel.SineCommand = SineCommands.Yaw;
              else
                MotionToolModel.SineCommand = SineCommands.Position;
            }
          }
        }
      }
    }

    public bool IsHasYawOption
    {
      get { return _isHasYawOption; }
      set
      {
        if (_isHasYawOption != value)
        {
          _isHasYawOption = value;
          RaisePropertyChanged("IsHasYawOption");
        }
      }
    }

    /// <summary>
    /// Holds the localized name of the model's current SineCommand. Only SetSineCommandText writes
    /// it.
    /// </summary>
    private string _sineCommandText;
    public string SineCommandText
    {
      get { return _sineCommandText; }
      set
      {
        if (_sineCommandText != value)
        {
          _sineCommandText = value;
          RaisePropertyChanged("SineCommandText");
        }
      }
    }
    #endregion // Properties

    #region Commands
    public RelayCommand OnOffAction { get; private set; }
    public RelayCommand DriveStopAction { get; private set; }
    public RelayCommand StopRepetitiveCommand { get; private set; }
    public RelayCommand HomeCommand { get; private set; }
    public RelayCommand AbsoluteRun1Command { get; private set; }
    public RelayCommand AbsoluteRun2Command { get; private set; }
    public RelayCommand RelativeLeftRunCommand { get; private set; }
    public RelayCommand RelativeRunRightCommand { get; private set; }
    public RelayCommand JoggingLeftMouseDownCommand { get; private set; }
    public RelayCommand JoggingRightMouseDownCommand { get; private set; }
    public RelayCommand JoggingLeftMouseUpCommand { get; private set; }
    public RelayCommand JoggingRightMouseUpCommand { get; private set; }
    public ICommand DriveSeeErrorCommand { get; private set; }
    public ICommand SineConfigureCommand { get; private set; }
    public ICommand SineStartCommand { get; private set; }
    public ICommand SineStopCommand { get; private set; }
    public ICommand SineStopAnywayCommand { get; private set; }
    #endregion // Commands

    /// <summary>
    /// Motion and on/off commands are bound to this class's private methods. The see-error and sine
    /// configure/start/stop commands are the shared instances from CommandRepository, while
    /// SineStopAnywayCommand is local and calls SineStop. None of the local RelayCommands has a
    /// CanExecute predicate.
    /// </summary>
    public AxisMotionVM()
    {
      OnOffAction = new RelayCommand(OnOffCommand);
      StopRepetitiveCommand = new RelayCommand(StopRepetitive);
      DriveStopAction = new RelayCommand(DriveStopCommand);
      HomeCommand = new RelayCommand(RunHoming);
      AbsoluteRun1Command = new RelayCommand(AbsoluteRun1);
      AbsoluteRun2Command = new RelayCommand(AbsoluteRun2);
      RelativeLeftRunCommand = new RelayCommand(RelativeLeftRun);
      RelativeRunRightCommand = new RelayCommand(RelativeRunRight);
      JoggingLeftMouseDownCommand = new RelayCommand(JoggingLeftStart);
      JoggingRightMouseDownCommand = new RelayCommand(JoggingRightStart);
      JoggingLeftMouseUpCommand = new RelayCommand(JoggingLeftStop);
      JoggingRightMouseUpCommand = new RelayCommand(JoggingRightStop);
      DriveSeeErrorCommand = CommandRepository.Instance.GetCommand(typeof(DriveSeeErrorCommand));
      SineConfigureCommand = CommandRepository.Instance.GetCommand(typeof(SineConfigureCommand));
      SineStartCommand = CommandRepository.Instance.GetCommand(typeof(SineStartCommand));
      SineStopCommand = CommandRepository.Instance.GetCommand(typeof(SineStopCommand));
      SineStopAnywayCommand = new RelayCommand(SineStop);
    }

    #region INotifyPropertyChanged Members

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged for the given name only when at least one listener is attached.
    /// </summary>
    public void RaisePropertyChanged(string name)
    {
      if (PropertyChanged != null)
        PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }

    #endregion

    #region MotionUnitMode

    /// <summary>
    /// Maps operation mode to control loop. Torque and Current both give CurrentLoop, Velocity
    /// gives VelocityLoop, and Position or any other value gives PositionLoop. For example,
    /// OperationModeConfig = Velocity sets UnitMode = VelocityLoop.
    /// </summary>
    private void SetMotionUnitMode()
    {
      switch (OperationModeConfig)
      {
        case OperationModeEnum.Torque:
          MotionToolModel.UnitMode = UnitMode.CurrentLoop;
          break;
        case OperationModeEnum.Velocity:
          MotionToolModel.UnitMode = UnitMode.VelocityLoop;
          break;
        case OperationModeEnum.Current:
          MotionToolModel.UnitMode = UnitMode.CurrentLoop;
          break;
        case OperationModeEnum.Position:
        default:
          MotionToolModel.UnitMode = UnitMode.PositionLoop;
          break;
      }
    }

    /// <summary>
    /// Reacts to three model properties: UnitMode is checked against the operation mode,
    /// SineCommand refreshes the yaw flag and text, and IsGantryMaster rechecks yaw support.
    /// </summary>
    void MotionModel_PropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "UnitMode":
          // Unlike SetMotionUnitMode, an unknown operation mode counts as a mismatch here rather
          // than as PositionLoop.
          bool unitModelIsValidated = false;
          switch (OperationModeConfig)
          {
            case OperationModeEnum.Torque:
              unitModelIsValidated = MotionToolModel.UnitMode == UnitMode.CurrentLoop;
              break;
            case OperationModeEnum.Velocity:
              unitModelIsValidated = MotionToolModel.UnitMode == UnitMode.VelocityLoop;
              break;
            case OperationModeEnum.Current:
              unitModelIsValidated = MotionToolModel.UnitMode == UnitMode.CurrentLoop;
              break;
            case OperationModeEnum.Position:
              unitModelIsValidated = MotionToolModel.UnitMode == UnitMode.PositionLoop;
              break;
            default:
              unitModelIsValidated = false;
              break;
          }

          // Example: the operation mode is Velocity and the model switches to CurrentLoop. The
          // check fails, so an enabled drive gets TunerState = EnableAndNotSameUM, while a drive
          // that is not enabled only has NeedUpdateTunerState set for a later update.
          if (unitModelIsValidated)
            MotionToolModel.SetTunerState();
          else
          {
            if (MotionToolModel.DriveStatus == AxisState.Enable)
              MotionToolModel.TunerState = AxisTunerState.EnableAndNotSameUM;
            else
              MotionToolModel.NeedUpdateTunerState = true;
          }
          break;

        case "SineCommand":
          // The guard flag wraps the assignment so the setter's write-back to SineCommand is
          // skipped, because the value already comes from the model.
          _setInjectionByModel = true;
          IsInjectionReferenceIsYaw = MotionToolModel.SineCommand == SineCommands.Yaw;
          _setInjectionByModel = false;
          SetSineCommandText();
          break;
        case "IsGantryMaster":
          // Becoming or ceasing to be gantry master changes whether the yaw option can be offered.
          CheckIsHasYawOption();
          break;
      }
    }

    private void CheckIsHasYawOption()
    {
      // The cast runs only when IsGantryMaster is true, because && short-circuits. In that case
      // SelectedTarget must be a SingleAxisTargetModel, or the cast throws.
      IsHasYawOption = MotionToolModel.IsGantryMaster && ((SingleAxisTargetModel)MotionToolModel.SelectedTarget).IsDriveSupportYawSineCommand();
    }

    /// <summary>
    /// Rechecks yaw support for the new target and moves the VersionChanged subscription from the
    /// old target to the new one, so a later version change on the selected drive also triggers a
    /// recheck.
    /// </summary>
    private void MotionToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
    {
      CheckIsHasYawOption();

      if (eventArgs.OldTarget is SingleAxisTargetModel)
        (eventArgs.OldTarget as SingleAxisTargetModel).VersionChanged -= SelectedTarget_VersionChanged;
      if (eventArgs.NewTarget is SingleAxisTargetModel)
        (eventArgs.NewTarget as SingleAxisTargetModel).VersionChanged += SelectedTarget_VersionChanged;
    }

    private void SelectedTarget_VersionChanged(object sender, EventArgs e)
    {
      CheckIsHasYawOption();
    }


    /// <summary>
    /// Does nothing while the tool is inactive. Otherwise it runs the shared SineResetCommand if
    /// that command allows it. Both sine auto-configure flags are then cleared whether or not the
    /// reset ran.
    /// </summary>
    private void MotionToolModel_ResetSineEvent(object sender, EventArgs e)
    {
      if (!MotionToolModel.Active)
        return;

      SineResetCommand cmd = CommandRepository.Instance.GetCommand(typeof(SineResetCommand)) as SineResetCommand;
      if (cmd.CanExecute(MotionToolModel))
        cmd.Execute(MotionToolModel);

      MotionToolModel.IsConfigSineOnMotorOn = false;
      MotionToolModel.IsConfigSineOnStart = false;
    }

    /// <summary>
    /// A SineCommand value with no case here leaves SineCommandText unchanged.
    /// </summary>
    private void SetSineCommandText()
    {
      switch (MotionToolModel.SineCommand)
      {
        case SineCommands.Position:
          SineCommandText = Tuner.ViewModel.Properties.Resources.SINE_COMMAND_POSITION;
          break;
        case SineCommands.Velocity:
          SineCommandText = Tuner.ViewModel.Properties.Resources.SINE_COMMAND_VELOCITY;
          break;
        case SineCommands.Yaw:
          SineCommandText = Tuner.ViewModel.Properties.Resources.SINE_COMMAND_YAW;
          break;
      }
    }
    #endregion  // MotionUnitMode

    /// <summary>
    /// Switches the motor on the selected single-axis target; other target types are ignored.
    /// Before enabling a disabled drive, it compares the drive's own unit mode with the one
    /// required by the operation mode. On a mismatch it asks the user: Yes writes the required mode
    /// to the model and the drive and then continues, No aborts, and any other dialog result
    /// continues without changing the mode.
    /// </summary>
    private void OnOffCommand()
    {
      if (MotionToolModel.SelectedTarget is SingleAxisTargetModel)
      {
        if (MotionToolModel.DriveStatus == AxisState.Disabled)
        {
          SingleAxisTargetModel selAxis = MotionToolModel.SelectedTarget as SingleAxisTargetModel;
          bool unitModelIsValid = false;
          // currenUnitMode first holds the drive's mode for the comparison, and each case then
          // overwrites it with the mode to switch to. Example: the operation mode is Position and
          // the drive reports CurrentLoop, so the check fails and currenUnitMode becomes
          // PositionLoop.
          UnitMode currenUnitMode = (UnitMode)selAxis.UnitMode;
          switch (OperationModeConfig)
          {
            case OperationModeEnum.Torque:
              unitModelIsValid = currenUnitMode == UnitMode.CurrentLoop;
              currenUnitMode = UnitMode.CurrentLoop;
              break;
            case OperationModeEnum.Velocity:
              unitModelIsValid = currenUnitMode == UnitMode.VelocityLoop;
              currenUnitMode = UnitMode.VelocityLoop;
              break;
            case OperationModeEnum.Current:
              unitModelIsValid = currenUnitMode == UnitMode.CurrentLoop;
              currenUnitMode = UnitMode.CurrentLoop;
              break;
            case OperationModeEnum.Position:
              unitModelIsValid = currenUnitMode == UnitMode.PositionLoop;
              currenUnitMode = UnitMode.PositionLoop;
              break;
            default:
              unitModelIsValid = false;
              currenUnitMode = UnitMode.PositionLoop;
              break;
          }

          if (!unitModelIsValid)
          {
            DialogResult res = MessagePanel.ShowQuestionMessagePanel(Tuner.ViewModel.Properties.Resources.MotionTitle, Tuner.ViewModel.Properties.Resources.MotionMessage, MessageBoxButtons.YesNo);
            if (res == DialogResult.Yes)
            {
              // The model is updated before the drive, and MotionModel_PropertyChange handles that
              // change while the drive still reports its old mode.
              MotionToolModel.UnitMode = currenUnitMode;

              SingleAxisTargetModel axis = MotionToolModel.SelectedTarget as SingleAxisTargetModel;
              if (axis != null)
              {
                axis.UnitMode = (int)currenUnitMode;
                // The action comes from a shared repository, so its UM property is set just before
                // Execute sends the new mode to the drive. SetTunerState then runs after the drive
                // has been updated.
                IActionBaseExt<TargetModel> cmd = ActionsRepository.Instance.GetIAction(typeof(SetUnitModeAction)) as IActionBaseExt<TargetModel>;
                ((SetUnitModeAction)cmd).UM = (int)currenUnitMode;
                cmd.Execute(MotionToolModel.SelectedTarget);
                MotionToolModel.SetTunerState();
              }
            }
            else if (res == DialogResult.No)
            {
              return;
            }
          }
        }

        // This second status check runs after any unit mode change. Only when the drive is
        // disabled does it prepare before enabling: in CurrentLoop it may auto-configure the sine
        // test, and in other modes it sends "CA[68]=0" using the drive timeout from the general
        // settings.
        MotorOnOffAction action = ActionsRepository.Instance.GetIAction(typeof(MotorOnOffAction)) as MotorOnOffAction;
        if (MotionToolModel.DriveStatus == AxisState.Disabled)
        {
          if (MotionToolModel.UnitMode == UnitMode.CurrentLoop)
          {
            if (MotionToolModel.IsConfigSineOnMotorOn)
            {
              SineConfigureCommand sineConfigCmd = CommandRepository.Instance.GetCommand(typeof(SineConfigureCommand)) as SineConfigureCommand;
              if (sineConfigCmd.CanExecute(MotionToolModel))
                sineConfigCmd.Execute(MotionToolModel);
            }
          }
          else
          {
            SingleAxisTargetModel axis = (SingleAxisTargetModel)MotionToolModel.SelectedTarget;
            if (axis != null)
            {
              string rescv;
              string errCode;
              axis.SendCommandCheckErr("CA[68]=0", out rescv, out errCode, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout);
            }
          }
        }

        // The same MotorOnOffAction runs whether the drive was disabled or not; only the
        // preparation above depends on the status.
        action.Execute(MotionToolModel.SelectedTarget as SingleAxisTargetModel);
      }
    }

    /// <summary>
    /// Passes the selected target to the repository's StopRepetitiveAction.
    /// </summary>
    private void StopRepetitive()
    {
      StopRepetitiveAction action = ActionsRepository.Instance.GetIAction(typeof(StopRepetitiveAction)) as StopRepetitiveAction;
      action.Execute(MotionToolModel.SelectedTarget);
    }

    /// <summary>
    /// Passes the selected target to the repository's DriveStopAction.
    /// </summary>
    private void DriveStopCommand()
    {
      DriveStopAction action = ActionsRepository.Instance.GetIAction(typeof(DriveStopAction)) as DriveStopAction;
      action.Execute(MotionToolModel.SelectedTarget);
    }

    /// <summary>
    /// Holding Shift makes this one move run at low speed. The speed is read first and written back
    /// after the move starts, so a change made while low speed was set does not carry over to the
    /// next move.
    /// </summary>
    private void RelativeLeftRun()
    {
      double currentSpeed = MotionToolModel.Speed;

      MotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

      // The relative-move parameters are saved to the drive model before the motion action reads
      // them from the target.
      IActionBaseExt<AxisMotionToolModel> da = ActionsRepository.Instance.GetIAction(typeof(SaveAxisPositionRelativeToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
      da.Execute(MotionToolModel);

      IActionBaseExt<TargetModel> motionAction = ActionsRepository.Instance.GetIAction(typeof(PositionRelativeLeftBeginMotionAction)) as IActionBaseExt<TargetModel>;
      motionAction.Execute(MotionToolModel.SelectedTarget);

      if (MotionToolModel.IsLowSpeed)
      {
        MotionToolModel.IsLowSpeed = false;
        MotionToolModel.Speed = currentSpeed;
      }
    }

    private void RelativeRunRight()
    {
      double currentSpeed = MotionToolModel.Speed;

      MotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

      IActionBaseExt<AxisMotionToolModel> da = ActionsRepository.Instance.GetIAction(typeof(SaveAxisPositionRelativeToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
      da.Execute(MotionToolModel);

      IActionBaseExt<TargetModel> motionAction = ActionsRepository.Instance.GetIAction(typeof(PositionRelativeRightBeginMotionAction)) as IActionBaseExt<TargetModel>;
      motionAction.Execute(MotionToolModel.SelectedTarget);

      if (MotionToolModel.IsLowSpeed)
      {
        MotionToolModel.IsLowSpeed = false;
        MotionToolModel.Speed = currentSpeed;
      }
    }

    /// <summary>
    /// Differs from AbsoluteRun2 only in the parameter set saved (Absolute1 instead of Absolute2).
    /// Both then start the same PositionAbsoluteBeginMotionAction.
    /// </summary>
    private void AbsoluteRun1()
    {
      double currentSpeed = MotionToolModel.Speed;

      MotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

      IActionBaseExt<AxisMotionToolModel> da = ActionsRepository.Instance.GetIAction(typeof(SaveAxisPositionAbsolute1ParametersToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
      da.Execute(MotionToolModel);

      IActionBaseExt<TargetModel> motionAction = ActionsRepository.Instance.GetIAction(typeof(PositionAbsoluteBeginMotionAction)) as IActionBaseExt<TargetModel>;
      motionAction.Execute(MotionToolModel.SelectedTarget);

      if (MotionToolModel.IsLowSpeed)
      {
        MotionToolModel.IsLowSpeed = false;
        MotionToolModel.Speed = currentSpeed;
      }
    }

    /// <summary>
    /// Same Shift low-speed handling and restore as the relative moves, using the Absolute2
    /// parameter set.
    /// </summary>
    private void AbsoluteRun2()
    {
      double currentSpeed = MotionToolModel.Speed;
      MotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

      IActionBaseExt<AxisMotionToolModel> da = ActionsRepository.Instance.GetIAction(typeof(SaveAxisPositionAbsolute2ParametersToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
      da.Execute(MotionToolModel);

      IActionBaseExt<TargetModel> motionAction = ActionsRepository.Instance.GetIAction(typeof(PositionAbsoluteBeginMotionAction)) as IActionBaseExt<TargetModel>;
      motionAction.Execute(MotionToolModel.SelectedTarget);

      if (MotionToolModel.IsLowSpeed)
      {
        MotionToolModel.IsLowSpeed = false;
        MotionToolModel.Speed = currentSpeed;
      }
    }

    /// <summary>
    /// Refuses to home when drive parameter RM is 1 and bit 3 of EM[11] is set, showing the
    /// "HomingWithRM" warning instead. Otherwise it saves the Absolute0 parameter set and starts
    /// the homing action.
    /// </summary>
    public void RunHoming()
    {
      if (MotionToolModel.SelectedDrive.GetBestParamValueAsInteger("RM") == 1
          && ModelUtils.GetBit(MotionToolModel.SelectedDrive.GetBestParamValueAsInteger("EM[11]"), 3))
      {
        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "HomingWithRM");
        return;
      }

      IActionBaseExt<AxisMotionToolModel> da = ActionsRepository.Instance.GetIAction(typeof(SaveAxisPositionAbsolute0ParametersToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
      da.Execute(MotionToolModel);

      IActionBaseExt<TargetModel> homingAction = ActionsRepository.Instance.GetIAction(typeof(HomingAction)) as IActionBaseExt<TargetModel>;
      homingAction.Execute(MotionToolModel.SelectedTarget);
    }

    /// <summary>
    /// The jogging action depends on the unit mode: VelocityLoop uses the velocity variant and
    /// CurrentLoop the plain one. In PositionLoop no action is chosen, so the parameters are still
    /// saved and the speed restored, but nothing moves.
    /// </summary>
    private void JoggingLeftStart()
    {
      double currentSpeed = MotionToolModel.Speed;
      MotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

      IActionBaseExt<AxisMotionToolModel> params_ = ActionsRepository.Instance.GetIAction(typeof(SaveAxisMotionParametersToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
      params_.Execute(MotionToolModel);

      IActionBaseExt<TargetModel> joggingAction = null;
      switch (MotionToolModel.UnitMode)
      {
        case UnitMode.VelocityLoop:
          joggingAction = ActionsRepository.Instance.GetIAction(typeof(VelocityJoggingLeftStartAction)) as IActionBaseExt<TargetModel>;
          break;
        case UnitMode.CurrentLoop:
          joggingAction = ActionsRepository.Instance.GetIAction(typeof(JoggingLeftStartAction)) as IActionBaseExt<TargetModel>;
          break;
      }
      if (joggingAction != null)
        joggingAction.Execute(MotionToolModel.SelectedTarget);

      if (MotionToolModel.IsLowSpeed)
      {
        MotionToolModel.IsLowSpeed = false;
        MotionToolModel.Speed = currentSpeed;
      }
    }

    private void JoggingRightStart()
    {
      double currentSpeed = MotionToolModel.Speed;
      MotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

      IActionBaseExt<AxisMotionToolModel> params_ = ActionsRepository.Instance.GetIAction(typeof(SaveAxisMotionParametersToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
      params_.Execute(MotionToolModel);

      IActionBaseExt<TargetModel> joggingAction = null;
      switch (MotionToolModel.UnitMode)
      {
        case UnitMode.VelocityLoop:
          joggingAction = ActionsRepository.Instance.GetIAction(typeof(VelocityJoggingRightStartAction)) as IActionBaseExt<TargetModel>;
          break;
        case UnitMode.CurrentLoop:
          joggingAction = ActionsRepository.Instance.GetIAction(typeof(JoggingRightStartAction)) as IActionBaseExt<TargetModel>;
          break;
      }
      if (joggingAction != null)
        joggingAction.Execute(MotionToolModel.SelectedTarget);

      if (MotionToolModel.IsLowSpeed)
      {
        MotionToolModel.IsLowSpeed = false;
        MotionToolModel.Speed = currentSpeed;
      }
    }

    /// <summary>
    /// Sends JoggingStopAction only while JoggingRunHeld is set, so releasing the button when no
    /// jog is held sends nothing. JoggingRightStop behaves the same way.
    /// </summary>
    private void JoggingLeftStop()
    {
      if (MotionToolModel.JoggingRunHeld)
      {
        JoggingStopAction stopAction = ActionsRepository.Instance.GetIAction(typeof(JoggingStopAction)) as JoggingStopAction;
        stopAction.Execute(MotionToolModel.SelectedTarget);
      }
    }

    private void JoggingRightStop()
    {
      if (MotionToolModel.JoggingRunHeld)
      {
        JoggingStopAction stopAction = ActionsRepository.Instance.GetIAction(typeof(JoggingStopAction)) as JoggingStopAction;
        stopAction.Execute(MotionToolModel.SelectedTarget);
      }
    }

    /// <summary>
    /// Runs SineTesterStopAction directly, without the CanExecute check that the shared
    /// SineStopCommand would go through.
    /// </summary>
    private void SineStop()
    {
      SineTesterStopAction action = ActionsRepository.Instance.GetIAction(typeof(SineTesterStopAction)) as SineTesterStopAction;
      // The stop action takes an ISineTesterModel, which the motion tool model implements.
      action.Execute(MotionToolModel);
    }
  }
}
