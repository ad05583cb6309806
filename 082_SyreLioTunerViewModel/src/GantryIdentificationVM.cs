/*
 * Specialises the velocity/position identification page for gantry axes. It keeps its error limits
 * in a separate GantryParams.xml under the workspace's Targets folder and adds ER5 to the values
 * saved and restored there. It reads the fine-tuning values from ZF[13], ZF[14], ZF[15] and
 * ZF[17], and the controller from KP[4], KI[4] and KP[5]. It hides the VelocityCloseLoopController
 * mode. The "Gantry" page is enabled only for a planar master axis. Every other behaviour comes
 * from the base class, which calls back into the overrides here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Gantry;
using SyreLio.Tuner.Model.Velocity_Position;
using Common.Logging;

namespace SyreLio.Tuner.ViewModel
{
    public class GantryIdentificationVM : VelocityPositionIdentificationVM
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GantryIdentificationVM));
        private string Path;
        private GantryIdentificationModel _model;
        private GantryParams _errorParams;

        public override VelocityPositionBaseModel Model
        {
            get{ return _model;}
            // The derived field is assigned before base.Model runs, because the base setter calls
            // OnModelChanged and that calls the overridden DeserializeParams, which already writes
            // ER5 into _model. A value that is not a GantryIdentificationModel becomes null
            // through the cast.
            set
            {
                if (_model != value)
                {
                    _model = value as GantryIdentificationModel;
                    base.Model = _model;
                    RaisePropertyChanged("Model");
                }
            }
        }

        public List<ControllerMode> AvailableControllerModes { get; set; }

        /// <summary>
        /// Overrides the base storage so that the base SerializeParams and DeserializeParams work
        /// on the GantryParams instance, which carries ER5. A plain Params assigned here becomes
        /// null.
        /// </summary>
        protected override Params ErrorParams
        {
            get {return _errorParams; }
            set { _errorParams = value as GantryParams; }
        }

        /// <summary>
        /// The base constructor runs first and sees this is a gantry page, so it leaves TunerPageID
        /// and PropertyNames unset. This constructor then supplies the gantry page ID and a list
        /// that adds ER5 and omits Velocity.
        /// </summary>
        public GantryIdentificationVM()
            : base()
        {
            // the path were the error params will be saved
            Path = System.IO.Path.GetDirectoryName(Main.Model.MainModel.Instance.Workspace.Path) + "\\Targets\\GantryParams.xml";
            _errorParams = new GantryParams();

            TunerPageID = TunerPageModelID.GantryIdentification;
            FillAvailableControllerModes();

            PropertyNames = new List<string>
            {
                "FastCurrentLevel",
                "CurrentLevel",
                "ER5",
                "ER2",
                "MaxPositionErrorER3",
                "Displacement",
                "VelocityControllerGain",
                "VelocityControllerZero",
				"PositionControllerGain",
                "CarrierLevel",
                "CarrierFrequency",
                "OffsetLevel",
                "StartFrequency",
                "EndFrequency",
                "NumberOfPoints",
                "LpfFrequency"
            };
        }

        /// <summary>
        /// The base call first updates IsGantryMaster. The page is then enabled when the axis is
        /// planar and either AxisIdentity or PlanarAxisIdentity is Master. In every other case,
        /// including a null config model, it is disabled.
        /// </summary>
        protected override void AxisIdentityChanged(object sender, EventArgs e)
        {
            base.AxisIdentityChanged(sender, e);
            TunerPageModel pageModel = ToolModel.GetPageModel("Gantry") as TunerPageModel;
            if (_configModel != null)
            {
                if ((_configModel.AxisControlConfig == AxisControlEnum.Planar && _configModel.AxisIdentity == AxisIdentityEnum.Master) ||
                    (_configModel.AxisControlConfig == AxisControlEnum.Planar && _configModel.PlanarAxisIdentity == PlanarAxisIdentityEnum.Master))
                {
                    pageModel.Enabled = true;
                    return;
                }
            }

            pageModel.Enabled = false;
        }

        protected override string GetPath()
        {
            return Path;
        }

        protected override void SerializeParams()
        {
            // ER5 is copied in before the base writes the file, so it is saved together with ER2
            // and ER3.
            _errorParams.ER5 = _model.ER5;
            base.SerializeParams();
        }

        protected override void DeserializeParams()
        {
            base.DeserializeParams();
            // The base call reads the file and restores ER2 and ER3 first. ER5 is then taken from
            // the freshly loaded GantryParams.
            _model.ER5 = _errorParams.ER5;
        }

        private void FillAvailableControllerModes()
        {
            // Builds a fresh list from every ControllerMode value except
            // VelocityCloseLoopController.
            AvailableControllerModes = new List<ControllerMode>();
            foreach (ControllerMode controllerMode in Enum.GetValues(typeof(ControllerMode)))
            {
                if (!ControllerMode.VelocityCloseLoopController.Equals(controllerMode))
                    AvailableControllerModes.Add(controllerMode);
            }
        }

        protected override void LoadFineTuningParams()
        {
            // These ZF indices fall inside the 10–17 range that the base ParamUpdated watches, so
            // a drive change to any of them reloads these values.
            _model.VelocityControllerGain = ToolModel.GetBestParamValueAsFloat("ZF[13]");
            _model.VelocityControllerZero = ToolModel.GetBestParamValueAsFloat("ZF[14]");
            _model.PositionControllerGain = ToolModel.GetBestParamValueAsFloat("ZF[15]");
            _model.LpfFrequency = ToolModel.GetBestParamValueAsFloat("ZF[17]");
        }

        protected override void LoadController()
        {
            _model.VelocityControllerGain = ToolModel.GetBestParamValueAsFloat("KP[4]");
            _model.VelocityControllerZero = ToolModel.GetBestParamValueAsFloat("KI[4]");
            _model.PositionControllerGain = ToolModel.GetBestParamValueAsFloat("KP[5]");
            // Uses the gantry filter categories instead of the four velocity filters. The result
            // is the lowest frequency among the enabled filters, or 0.
            _model.LpfFrequency = FindLpfFrequency(FiltersHelper.GantryCategoryIDs);
        }
    }
}
