/*
 * Adapts the frequency editor base view model to the tuner tool by casting ToolModel to
 * TunerToolModel in each override. It reads dual feedback from the app config, velocity plants
 * from the params model, and best parameter values from the model itself. The gantry flag fixed at
 * construction chooses which plants are returned.
 */
using System.Collections.Generic;
using SyreLio.Tuner.Model;
using SyreLio.Core.Base;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using SyreLio.Core.Model;
using SyreLio.Tuner.A.AG;
using SyreLio.Communication.Base;


namespace SyreLio.Tuner.ViewModel
{
    public class TunerFrequencyEditorVM : FrequencyEditorBaseVM
    {
        private bool _isGantry;
        protected override bool IsDualFeedback
        {
            // If ToolModel is not a TunerToolModel, this cast throws InvalidCastException.
            get { return ((TunerToolModel)ToolModel).AppConfigModel.FeedbackConfig == FeedbackEnum.Dual; }
        }

        public TunerFrequencyEditorVM(ICommand experimentCommand,bool isGantry) : base(experimentCommand)
        {
            _isGantry = isGantry;
        }

        protected override IEnumerable<VelocityPlantIdentWrapper> GetRelevantPlants()
        {
            // Passes the gantry flag from the constructor through unchanged.
            return ((TunerToolModel)ToolModel).ParamsModel.GetVelocityPlants(_isGantry);
        }

        public override double GetBestParamValueAsDouble(string paramName)
        {
            return ((TunerToolModel)ToolModel).GetBestParamValueAsDouble(paramName);
        }
    }
}
