using System.ComponentModel;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// The inputs and outputs page: each digital output's logic level and function, read from and
    /// written to its OL[n].
    /// </summary>
    public class InputsAndOutputsPageVM : TunerBaseVM
    {
        private InputsAndOutputsPageModel _model;

        public InputsAndOutputsPageVM()
        {
            TunerPageID = TunerPageModelID.InputsAndOutputs;
            Model = new InputsAndOutputsPageModel();
        }

        public InputsAndOutputsPageModel Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    if (_model != null)
                        UnRegisterModelEvents();
                    _model = value;
                    if (_model != null)
                        RegisterModelEvents();
                    RaisePropertyChanged("Model");
                }
            }
        }

        public override void GetDriveData(UpdateSource source)
        {
            // Events are detached while the drive's values are loaded, so loading is not written
            // back as an edit.
            UnRegisterModelEvents();
            foreach (DigitalOutputModel output in Model.OutputsModels)
            {
                LoadOutput(output);
            }
            RegisterModelEvents();
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!IsCurrentPage || ToolModel.ParamChangingByTool || args.Name != "OL")
                return;

            UnRegisterModelEvents();
            foreach (DigitalOutputModel output in Model.OutputsModels)
            {
                if (output.OutputNumber == args.Index)
                    LoadOutput(output);
            }
            RegisterModelEvents();
        }

        private void LoadOutput(DigitalOutputModel output)
        {
            int ol = ToolModel.GetBestParamValueAsInteger(OlName(output));
            output.LogicLevel = IOHelper.IsHighLogicLevel(ol) ? IOEnums.LogicLevel.HighLevel : IOEnums.LogicLevel.LowLevel;
            output.OutputFunctionalBehavior = IOHelper.GetOutputFunctionalBehavior(ol);
        }

        private void Output_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DigitalOutputModel output = (DigitalOutputModel)sender;
            int ol = ToolModel.GetBestParamValueAsInteger(OlName(output));
            IOHelper.SetLogicLevel(ref ol, output.LogicLevel);
            IOHelper.SetOutputFunctionalBehavior(ref ol, output.OutputFunctionalBehavior);
            SafelyUpdateParamByFullName(OlName(output), ol);
        }

        private static string OlName(DigitalOutputModel output)
        {
            return string.Format("OL[{0}]", output.OutputNumber);
        }

        private void RegisterModelEvents()
        {
            foreach (DigitalOutputModel output in _model.OutputsModels)
                output.PropertyChanged += Output_PropertyChanged;
        }

        private void UnRegisterModelEvents()
        {
            foreach (DigitalOutputModel output in _model.OutputsModels)
                output.PropertyChanged -= Output_PropertyChanged;
        }
    }
}
