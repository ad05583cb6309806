/*
 * Owns the two numbered output-compare models and the special-mode model, and acts as the
 * page-level parameter model over them. Both numbered models receive this page in their
 * constructors. The mode is applied to both at once and written once through the first model.
 * Page-level validation state is fixed at none, while invalid properties and extra property names
 * come from the active model, if one is set. The page also keeps the two outputs from claiming the
 * same output selection.
 */
using System.Collections.Generic;
using SyreLio.Tuner.Model;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public class OutputComparePageModel : ApplicationToolsBaseModel, IParametersPageModel
    {
        private OutputCompareModel _model1;
        private OutputCompareModel _model2;
        private OutputCompareSpecialModel _specialModeModel;
        private OutputCompareModel _activeModel;


        public OutputComparePageModel()
        {
            Model1 = new OutputCompareModel(1, this);
            Model2 = new OutputCompareModel(2, this);
            SpecialModeModel = new OutputCompareSpecialModel();
            // No model is active until one is assigned, so InvalidProperties and GetPropertyNames
            // fall back to their defaults.
            ActiveModel = null;
        }

        public OutputCompareModel Model1 {
            get
            {
                return _model1;
            }
            set
            {
                if (_model1 != value)
                {
                    _model1 = value;
                }
            }
        }

        public OutputCompareModel Model2
        {
            get
            {
                return _model2;
            }
            set
            {
                if (_model2 != value)
                {
                    _model2 = value;
                }
            }
        }

        public OutputCompareSpecialModel SpecialModeModel
        {
            get
            {
                return _specialModeModel;
            }
            set
            {
                if (_specialModeModel != value)
                {
                    _specialModeModel = value;
                }
            }
        }


        public int Mode
        {
            get
            {
                return OutputCompareUtils.GetRunModeValue(Model1, Model2);
            }
            set
            {
                // Both models take the new mode before the notification, so the Mode value read
                // back for the write reflects both of them. The write goes through Model1 with the
                // fixed code ZI[8].
                Model1.SetMode(value);
                Model2.SetMode(value);
                base.OnPropertyChanged("Mode");
                
                Model1.RaiseParameterChanged("Mode", "ZI[8]", Mode);
                
            }
        }


 

        public bool HasInvalidParam
        {
            get
            {
                // Always reports no invalid parameter, and assignments are discarded.
                return false;
            }
            set
            {
            }
        }

        public int InvalidParamsCount()
        {
            return 0;
        }

        public Dictionary<string, string> InvalidProperties { get { 
            // With no active model, each call returns a new empty dictionary, so changes made to
            // it are lost.
            return ActiveModel != null ? ActiveModel.InvalidProperties : new Dictionary<string, string>()
            ; } }

        public IEnumerable<string> GetPropertyNames()
        {
            // A set, so a name that appears both in the fixed list and in the active model's names
            // is returned once.
            var properties = new HashSet<string>();
            
            properties.Add("SensorSelectionItem");
            properties.Add("OutputSelection");
            properties.Add("OutputSelectionLogic");

            properties.Add("Mode");

            if (ActiveModel != null)
            {
                properties.UnionWith(ActiveModel.GetPropertyNames());
            }

            return properties;
        }

        public void ResetOtherOutputSelectionIfOverride(OutputCompareModel model)
        {
            // Acts only when both outputs have the same selection and the given model's selection
            // is not None. If the given model is not Off, the other output is cleared; if it is
            // Off, its own selection is cleared. Example: both outputs on the same output with
            // Model1 running sets Model2.OutputSelection to None.
            if (Model1.OutputSelection== Model2.OutputSelection 
                && model != null && model.OutputSelection != OutputCompareOutput.None)
            {
                if (model.Mode != OutputCompareMode.Off)
                {
                   
                    if (model == Model1)
                    {
                        Model2.OutputSelection = OutputCompareOutput.None;
                    }
                    else if (model == Model2)
                    {
                        Model1.OutputSelection = OutputCompareOutput.None;
                    }

                }else{
                    model.OutputSelection = OutputCompareOutput.None;
                }
            }
        }

        public OutputCompareModel ActiveModel
        {
            get
            {
                return _activeModel;
            }
            set
            {
                _activeModel = value;
            }
        }

        public void SetMainVM(IOutputCompareVM  vm)
        {
            // The same view model becomes the page model of both outputs, so their HasInvalidParam
            // and InvalidParamsCount read shared state.
            Model1.PageModel = vm;
            Model2.PageModel = vm;
        }

        internal OutputCompareModel GetOtherOCModel(OutputCompareModel outputCompareModel)
        {
            // Finds the sibling by reference equality; a model that is neither of the two gives
            // null.
            if (Model1 == outputCompareModel){
                return Model2;
            }
            if (Model2 == outputCompareModel)
            {
                return Model1;
            }
            return null;
        }
    }
}
