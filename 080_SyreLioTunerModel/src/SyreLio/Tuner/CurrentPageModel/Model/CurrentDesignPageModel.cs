/*
 * Design page for the current loop. It adds the requested bandwidth and phase margin on top of the
 * inherited controller properties, and stores both in GenericModel.CurrentDesignData rather than
 * in this object. Changing the phase margin raises MarginChanged. CalculatePhaseMargin picks a
 * margin from the sample time and an XP[2] reply read from a connected single-axis target.
 */
using System;
using SyreLio.Communication.Base;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Tuner.CurrentPageModel.Model;
using System.ComponentModel.DataAnnotations;

namespace SyreLio.Tuner.CurrentPageModel.Model
{
    public class CurrentDesignPageModel : CurrentControllerBasePageModel
    {

        #region const
        /// <summary>
        /// String names matching the properties. Bandwidth and PhaseMargin pass theirs to
        /// PropertyChanged.
        /// </summary>
        public const String Bandwidth_PARAM = "Bandwidth";
        public const String PhaseMargin_PARAM = "PhaseMargin";
        public const String ControllerGain_PARAM = "ControllerGain";
        public const String ControllerZero_PARAM = "ControllerZero";
        public const String AchievedPerfomanceBandwidth_PARAM = "AchievedPerfomanceBandwidth";
        public const String AchievedPerfomancePhaseMargin_PARAM = "AchievedPerfomancePhaseMargin";
        public const String PreFilter_PARAM = "PreFilter";
        public const String SlopeLimit_PARAM = "SlopeLimit";
        /// <summary>
        /// Hides the base constant with an identical value. The Range attributes in this class
        /// resolve to this one.
        /// </summary>
        public new const string RangeValidationError_ResourceName = "RangeValidationErrorDA";
        #endregion const


        #region Events

        public event EventHandler MarginChanged;

        #endregion Events

        #region Properties

        [Range(100, 5000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int Bandwidth
        {
            get { return GenericModel.CurrentDesignData.Bandwidth; }
            set
            {
                // Unlike the controller properties, this setter and the PhaseMargin setter raise
                // no ParameterChanged.
                if (GenericModel.CurrentDesignData.Bandwidth != value)
                {
                    GenericModel.CurrentDesignData.Bandwidth = value;
                    OnPropertyChanged(Bandwidth_PARAM, true);

                }
            }
        }


        [Range(30, 59, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int PhaseMargin
        {
            get { return GenericModel.CurrentDesignData.PhaseMargin; }
            set
            {
                if (GenericModel.CurrentDesignData.PhaseMargin != value)
                {
                    GenericModel.CurrentDesignData.PhaseMargin = value;
                    OnPropertyChanged(PhaseMargin_PARAM, true);
                    // MarginChanged follows PropertyChanged, and only on a real change.
                    OnMarginChanged();
                }
            }
        }

        public Boolean WithPreFilter
        {
            get { return _withPreFilter; }
            set
            {
                // There is no equality check, so every set raises PropertyChanged, even one with
                // the same value.
                _withPreFilter = value;
                OnPropertyChanged("WithPreFilter", true);
            }
        }

        #endregion Properties

        #region Public Methods
        public bool CalculatePhaseMargin()
        {
            // ParamChangingByTool stays true for the whole call and is reset on both return paths.
            ToolModel.ParamChangingByTool = true;
            String inresp; String eresp;
            int buf;
            int SampleTime = ToolModel.GetSampleTime(Loop.Current);
            SingleAxisTargetModel curr = ToolModel.SelectedTarget as SingleAxisTargetModel;
            if (curr == null)
            {
                ToolModel.ParamChangingByTool = false;
                return false;
            }

            // The query is sent only when connected, and parsing runs only on a successful,
            // non-null reply. If any of these steps fails, PhaseMargin keeps its value and the
            // method still returns true.
            if (curr.Connected && curr.SendCommandCheckErr("XP[2]", out inresp, out eresp, 500) &&
                inresp != null && Int32.TryParse(inresp, out buf))
            {
                int ClosedLoopResolution = buf;
                // For example, SampleTime 50 with reply 1 gives 53, and SampleTime 60 with reply 0
                // gives 54. The PhaseMargin setter then raises MarginChanged if the value changed.
                if (SampleTime <= 50)
                    PhaseMargin = (ClosedLoopResolution == 1) ? 53 : 52;
                else
                    PhaseMargin = (ClosedLoopResolution == 1) ? 56 : 54;
            }
            ToolModel.ParamChangingByTool = false;
            return true;
        }
        #endregion

        #region Private Methods

        private void OnMarginChanged()
        {
            if (MarginChanged != null)
            {
                MarginChanged(this, EventArgs.Empty);
            }
        }

        #endregion


        /// <summary>
        /// Defaults to true, so a pre-filter is on until the page changes it.
        /// </summary>
        private Boolean _withPreFilter = true;


    }
}
