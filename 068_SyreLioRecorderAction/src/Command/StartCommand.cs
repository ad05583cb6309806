using System.ComponentModel;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.WPF;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Action.RecordingAction;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.Recorder.Command
{
    /// <summary>
    /// Starts a recording of the recorder tool's selected target as its recording setup says.
    /// Enabled while the tool has a recorder, its target is connected and it is not recording.
    /// </summary>
    public class StartCommand : CommandImpl, ICommandWithToolModel
    {
        private RecorderToolModel _recorderToolModel;

        #region Overrides of CommandImpl

        public override bool CanExecute(object parameter)
        {
            return _recorderToolModel != null && _recorderToolModel.RecorderBL != null &&
                   _recorderToolModel.SelectedTarget != null && _recorderToolModel.SelectedTarget.Connected &&
                   !_recorderToolModel.IsInRecording;
        }

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                StartRecording(_recorderToolModel);
            }
        }

        #endregion

        #region Implementation of ICommandWithToolModel

        /// <summary>
        /// The recorder tool; any other model leaves the command disabled.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _recorderToolModel; }
            set
            {
                if (_recorderToolModel != null)
                {
                    _recorderToolModel.PropertyChanged -= RecorderToolModel_PropertyChanged;
                    _recorderToolModel.SelectedTargetChanged -= RecorderToolModel_SelectedTargetChanged;
                }

                _recorderToolModel = value as RecorderToolModel;

                if (_recorderToolModel != null)
                {
                    _recorderToolModel.PropertyChanged += RecorderToolModel_PropertyChanged;
                    _recorderToolModel.SelectedTargetChanged += RecorderToolModel_SelectedTargetChanged;
                }

                RaiseCanExecute();
            }
        }

        #endregion

        /// <summary>
        /// Builds the recording's signals from the setup, as the move-and-settle experiment's start
        /// step does, then runs the start recording action on the tool's recorder.
        /// </summary>
        protected virtual void StartRecording(RecorderToolModel recorderToolModel)
        {
            IActionBaseExt<RecorderToolModel> setupSignals = ActionsRepository.Instance.GetIAction(typeof(SetupRecordingSignalsAction)) as IActionBaseExt<RecorderToolModel>;
            IActionBaseExt<IRecorderBL> action = ActionsRepository.Instance.GetIAction(typeof(StartRecordingAction)) as IActionBaseExt<IRecorderBL>;
            if (action != null)
            {
                setupSignals.Execute(recorderToolModel);
                action.Execute(recorderToolModel.RecorderBL);
            }
        }

        private void RecorderToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsInRecording" || e.PropertyName == "RecorderBL")
            {
                RaiseCanExecute();
            }
        }

        private void RecorderToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            RaiseCanExecute();
        }
    }
}
