/*
 * Acts as the view model for a current-identification page. It wraps a
 * CurrentIdentificationPageModel, relays the model's phase and validity changes to the view, and
 * reacts when an experiment completes. The motor type comes from the low three bits of parameter
 * CA[28] and is read in three cases: when the tool model changes, on drive-data refresh, and when
 * CA[28] updates while this page is current. CheckMotorType uses it to set the model's phase flags
 * and copies them into the IsPhaseXEnabled properties. When the controller and plant set changes,
 * a text summary of the checked identified plants is rebuilt, listing resistance and inductance
 * estimates. The Model setter must run before OnToolModelChange, because that path dereferences
 * both Model and _model.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;

using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Windows.Input;

using SyreLio.Core.WPF;
using SyreLio.Core.Base.Extensions;
using SyreLio.Core.Base.Strings;

using SyreLio.Target.Model;
using SyreLio.Tuner.Model;

using SyreLio.Tuner.Command;
using SyreLio.Tuner.Command.CurrentLoop;

using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Tuner.Model.AutoTuning;

namespace SyreLio.Tuner.ViewModel
{
    public class CurrentIdentificationPageVM : CurrentBaseVM
    {
        #region Properties

        /// <summary>
        /// Holds the last motor type whose phase flags were applied, so CheckMotorType can tell
        /// when the type changes.
        /// </summary>
        MotorTypeEnum _motorType = MotorTypeEnum.RotaryBrushless;
        CurrentIdentificationPageModel _model;

        /// <summary>
        /// Backing fields for phase enablement; they are written only by CheckMotorType, which
        /// copies the model's phase flags into them.
        /// </summary>
        bool _isPhaseBEnabled, _isPhaseAEnabled, _isPhaseCEnabled;

        public override CurrentBasePageModel Model
        {
            get { return _model; }
            set
            {
                _model = value as CurrentIdentificationPageModel;
                // Subscribes to the page model, so phase, validity and completion notifications
                // reach this view model.
                _model.PropertyChanged += pageModel_PropertyChanged;
                _model.ExperimentCompleted += Model_ExperimentCompleted;
            }
        }

        /// <summary>
        /// True when at least one model phase flag is set, and false until a model is assigned;
        /// pageModel_PropertyChanged raises it whenever a phase flag changes.
        /// </summary>
        public bool HasEnabledPhase
        {
            get
            {
                if (_model == null)
                    return false;
                return (_model.PhaseA || _model.PhaseB || _model.PhaseC);
            }
        }

        public bool IsPhaseBEnabled
        {
            get { return _isPhaseBEnabled; }
            set
            {
                if (_isPhaseBEnabled != value)
                {
                    _isPhaseBEnabled = value;
                    RaisePropertyChanged("IsPhaseBEnabled");
                }
            }
        }

        public bool IsPhaseAEnabled
        {
            get { return _isPhaseAEnabled; }
            set
            {
                if (_isPhaseAEnabled != value)
                {
                    _isPhaseAEnabled = value;
                    RaisePropertyChanged("IsPhaseAEnabled");
                }
            }
        }

        public bool IsPhaseCEnabled
        {
            get { return _isPhaseCEnabled; }
            set
            {
                if (_isPhaseCEnabled != value)
                {
                    _isPhaseCEnabled = value;
                    RaisePropertyChanged("IsPhaseCEnabled");
                }
            }
        }

        public ICommand RunCommand
        {
            get
            {
                // Builds a new CurrentExperimentCommand on every access rather than returning a
                // stored instance.
                ICommand OnRunCommand = new CurrentExperimentCommand();
                return OnRunCommand;
            }
        }

        #endregion

        #region Constructor
        public CurrentIdentificationPageVM()
        {
            // PropertyNames lists the model properties tracked for this page; there are no drive
            // parameter names.
            TunerPageID = TunerPageModelID.CurrentIdentification;
            PropertyNames = new List<string>() {"MaxCurrentLevel", "Summary"};
            ParamsNames = new List<string>();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Acts only when the page is idle: it leaves the idle state and then signals that apply
        /// has ended. A completion that arrives while the page is not idle does nothing.
        /// </summary>
        void Model_ExperimentCompleted(object sender, EventArgs e)
        {
            if (IsIdle)
            {
                IsIdle = false;
                OnApplyEnded();
    		}
        }

        void pageModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // A validity change makes the run command re-query CanExecute, and any phase change
            // refreshes the derived HasEnabledPhase.
            switch(e.PropertyName)
            {
                case "IsValid":
                    (RunCommand as CurrentExperimentCommand).OnCanExecuteChanged();
                    break;
                case "PhaseA":
                case "PhaseB":
                case "PhaseC":
                    RaisePropertyChanged("HasEnabledPhase");
                    break;
            }
        }

        #endregion

        #region Overriden methods

        protected override void GenericModel_StageEnded(object sender, StageEventArgs e)
        {
            // Only the current-identification stage marks the page clean and non-idle; other
            // stages are ignored.
            if (e.CurrentStage == AutoTuningStageEnum.CurrentIdentification)
            {
                IsDirty = false;
                IsIdle = false;
            }
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldModel)
        {
            // Remove event from old model
            if (oldModel != null)
            {
                (oldModel as TunerToolModel).GenericModel.CurrentControllerAndPlantChangedEvent -= ControllerAndPlantChangedEvent;
            }
            TunerToolModel.GenericModel.CurrentControllerAndPlantChangedEvent += ControllerAndPlantChangedEvent;
            Model.ToolModel = TunerToolModel;

            CheckMotorType(true);
            
            base.OnToolModelChange(oldModel);
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Limited to CA[28], the parameter the motor type is read from, and only while this
            // page is the current one.
            if(IsCurrentPage && args.FullName == "CA[28]")
            {
                CheckMotorType();
            }
        }


        #endregion

        #region ToolModel Event Handlers

        void ControllerAndPlantChangedEvent(object sender, EventArgs e)
        {
            // Rebuilds the summary and charts. If plants are being loaded from a file and at least
            // one relevant current plant is selected, an idle page leaves the idle state and
            // reports apply as ended.
            RefreshSummary();
            RefreshCharts(true);

            if (GenericModel.PlantsChangingByFileLoading && IsIdle && TunerToolModel.ParamsModel.GetSelectedCurrentPlantsNumber(Model.RelevantPlantTypes) > 0)
            {
                IsIdle = false;
                OnApplyEnded();
            }
        }

        #endregion

        #region Private Methods

        private void RefreshSummary()
        {
            // For each checked ident of the nonlinear type, appends a quoted name, a phase label,
            // and two estimate lines. Resistance is 1/Gain and inductance is
            // TimeConstant*1000/Gain; for example, Gain 0.5 and TimeConstant 0.002 give 2.000 and
            // 4.000. With no idents the summary becomes empty.
            StringBuilder sbSummary = new StringBuilder(string.Empty);
            
            if (TunerToolModel.ParamsModel.CurrentPlantIdents != null)
            {
                foreach (CurrentPlantIdentWrapper item in TunerToolModel.ParamsModel.CurrentPlantIdents.Where(x => x.Data.IdentType == CurrentPlantIdentType.NonlinearLikeIn4130727))
                {                    
                    if(item.Checked)
                    {
                        sbSummary.Append(string.Format("\n \"{0}\"", item.Name));

                        // A phase label is appended only for phases A, B and C; any other value
                        // adds nothing.
                        switch (item.Data.ActivePhase)
                        {
                            case ActivePhaseEnum.PhaseA:
                                sbSummary.Append("\t" + Resources.PhaseA);
                                break;
                            case ActivePhaseEnum.PhaseB:
                                sbSummary.Append("\t" + Resources.PhaseB);
                                break;
                            case ActivePhaseEnum.PhaseC:
                                sbSummary.Append("\t" + Resources.PhaseC);
                                break;
                        }
                        sbSummary.Append(string.Format("\n\t{0}\t-    {1}"   , Resources.EstimatedResistance  , StringHelper.ToString(1d/item.Data.Gain               , "0.000")));
                        sbSummary.Append(string.Format("\n\t{0}\t-    {1}"   , Resources.EstimatedInductance , StringHelper.ToString(item.Data.TimeConstant*1000d/item.Data.Gain, "0.000")));
                    }
                }
            }

            _model.Summary = sbSummary.ToString();
        }

        public override void GetDriveData(UpdateSource source)
        {
            // A drive-data refresh only needs the motor type re-evaluated.
            CheckMotorType();
        }

        // Check motor type
        private void CheckMotorType(bool onLoad = false)
        {

            // Keeps the low three bits before the cast; for example, 13 & 7 gives 5.
            MotorTypeEnum motorType = (MotorTypeEnum)(ToolModel.GetBestParamValueAsInteger("CA[28]") & 7);
            // Reapplies the flags when the type changed, when forced on load, or when a brush
            // motor's PhaseB no longer matches IsFlute.
            if(motorType != _motorType || onLoad || (motorType == MotorTypeEnum.RotaryBrush && _model.PhaseB != IsFlute))
            {
                _motorType = motorType;
                // Steppers use only phase B. Brush and DC motors use A and C, plus B when IsFlute
                // is set. Brushless motors use all three, and any other value leaves the flags
                // unchanged.
                switch (_motorType)
                {
                    case MotorTypeEnum.RotaryStepper:
                    case MotorTypeEnum.LinearStepper:
                        _model.PhaseA = false;
                        _model.PhaseB = true;
                        _model.PhaseC = false;                        
                        break;                    
                    case MotorTypeEnum.RotaryBrush:
                    case MotorTypeEnum.LinearDC:
                        _model.PhaseA = true;
                        _model.PhaseB = IsFlute;
                        _model.PhaseC = true;
                        break;
                    case MotorTypeEnum.RotaryBrushless:
                    case MotorTypeEnum.LinearBrushless:
                        _model.PhaseA = true;
                        _model.PhaseB = true;
                        _model.PhaseC = true ;                        
                        break;
                }

                // Enablement mirrors the flags just set, so a phase switched off here is also
                // reported as disabled.
                IsPhaseAEnabled = _model.PhaseA;
                IsPhaseBEnabled = _model.PhaseB;
                IsPhaseCEnabled = _model.PhaseC;
            }
        }
        #endregion
    }
}
