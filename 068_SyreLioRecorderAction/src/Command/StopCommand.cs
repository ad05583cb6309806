using System.ComponentModel;
using SyreLio.Core.UI.WPF;
using SyreLio.Recorder.Model;
using SyreLio.Tools.Model;

namespace SyreLio.Recorder.Command
{
    /// <summary>
    /// Stops the recorder tool's running recording. Enabled while the tool is recording.
    /// </summary>
    public class StopCommand : CommandImpl, ICommandWithToolModel
    {
        private RecorderToolModel _recorderToolModel;

        #region Overrides of CommandImpl

        public override bool CanExecute(object parameter)
        {
            return _recorderToolModel != null && _recorderToolModel.RecorderBL != null && _recorderToolModel.IsInRecording;
        }

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _recorderToolModel.RecorderBL.StopRecording();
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
                }

                _recorderToolModel = value as RecorderToolModel;

                if (_recorderToolModel != null)
                {
                    _recorderToolModel.PropertyChanged += RecorderToolModel_PropertyChanged;
                }

                RaiseCanExecute();
            }
        }

        #endregion

        private void RecorderToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsInRecording" || e.PropertyName == "RecorderBL")
            {
                RaiseCanExecute();
            }
        }
    }
}
