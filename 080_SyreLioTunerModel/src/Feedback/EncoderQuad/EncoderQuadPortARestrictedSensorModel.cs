/*
 * Models a restricted port A quadrature encoder that keeps its glitch filter in CA[35] in inverted
 * form and tracks the connected drive's firmware version. The version is refreshed whenever the
 * generic model reports a drive update, and it decides SupportedByDriveVersion. Computed filters
 * are saturated to a narrower range than in the base class.
 */
using System;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Target;
using SyreLio.Target.Model;

namespace SyreLio.Tuner.Model.Feedback.EncoderQuad
{
    public class EncoderQuadPortARestrictedSensorModel : EncoderQuadSensorModel
    {
        private Version _driveVersion;

        public EncoderQuadPortARestrictedSensorModel() : base(SensorID.EncoderQuadPortARestricted)
        {
        }

        public Version DriveVersion
        {
            get { return _driveVersion; }
            set
            {
                if (_driveVersion != value)
                {
                    _driveVersion = value;
                    OnPropertyChanged("DriveVersion");
                }
            }
        }

        public override bool SupportedByDriveVersion
        {
            // Supported when no drive is selected or the drive is not connected; otherwise the
            // drive's version must be at least NotationConventions.EncoderQuadARestrictedVersion.
            get { return PageModel.ToolModel.SelectedDrive == null || !PageModel.ToolModel.SelectedDrive.Connected || DriveVersion >= NotationConventions.EncoderQuadARestrictedVersion; }
        }

        protected override string GlitchFilterParamName
        {
            get { return "CA[35]"; }
        }

        protected override int ConvertGlitchFilterToParameterValue(int glitchValue)
        {
            // The filter is turned into 1000000000 / value by integer division before conversion,
            // so 1000000 becomes 1000; SaturateFilter keeps computed values far above zero.
            return SensorUtils.ConvertFromInputFilter(1000000000 / glitchValue);
        }

        protected override int ConvertParameterToGlitchFilterValue(int paramValue)
        {
            return (1000000000 / SensorUtils.ConvertToInputFilter(paramValue));
        }

        protected override float SaturateFilter(float filter)
        {
            // Range 292968..25000000 instead of the base 120000..75000000.
            return Math.Min(Math.Max(filter, 292968.0f), 25000000.0f);
        }

        #region Events

        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();
            GenericModel.DriveUpdated += GenericModel_DriveUpdated;
        }

        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();
            GenericModel.DriveUpdated -= GenericModel_DriveUpdated;
        }

        private void GenericModel_DriveUpdated(object sender, EventArgs e)
        {
            if (PageModel.ToolModel.SelectedDrive != null)
            {
                // The version is taken only when a drive is selected; otherwise the last value is
                // kept.
                DriveVersion = PageModel.ToolModel.SelectedDrive.FirmwareMainVersion;
            }
        }

        #endregion
    }
}
