/*
 * Shows either the current-mode or the velocity-mode variants of a PWM duty-cycle sensor's
 * settings, depending on ReferenceUnits. It runs on a full refresh or a change of ReferenceUnits
 * or DriveVersion, and sets refresh whenever a visibility changes.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;

#endregion


namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class PWMVisibiltyByReferenceUnitsHandler : IModelPropertyChangedHandler
    {
        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName,
                            out bool refresh)
        {
            refresh = false;
            if (!string.IsNullOrEmpty(propertyName) && propertyName != "ReferenceUnits" && propertyName != "DriveVersion")
                return;

            var sensor = model as PWMDutyCyclePortASensorModel;
            if (sensor != null)
            {
                var current = sensor.ReferenceUnits == PWMReferenceUnits.Current;
                // Treated as supported unless a connected drive is selected whose DriveVersion is
                // below ErrorBitMaskFirmwareVersion, so with no page, no drive or an offline drive
                // the invalid-frequency value is shown.
                var fwSupportsIacalc = sensor.PageModel == null || sensor.PageModel.ToolModel.SelectedDrive == null ||
                                       !sensor.PageModel.ToolModel.SelectedDrive.Connected ||
                                       sensor.DriveVersion >= NotationConventions.ErrorBitMaskFirmwareVersion;

                //If there is IACALCVALUE, show current params. Otherwise show velocity params.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "ValueAtInvalidFrequencyCurrent", fwSupportsIacalc && current))
                    refresh = true;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "ValueAtInvalidFrequencyVelocity", fwSupportsIacalc && !current))
                    refresh = true;

                // Only the two invalid-frequency properties depend on the drive version, so a
                // DriveVersion change stops here.
                if (propertyName == "DriveVersion") return;

                // The remaining properties split by mode: current shows the Current minimum,
                // maximum and dead band, and otherwise the Velocity ones and FIRFilterWindow are
                // shown. For example, Current units on a connected drive below the version
                // threshold hide both invalid-frequency values, show the Current trio and hide the
                // filter window.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "FIRFilterWindow", !current))
                    refresh = true;

                if (HandlersHelper.ChangePropertyVisibility(propertyList, "MinimumDutyCycleValueCurrent", current))
                    refresh = true;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "MinimumDutyCycleValueVelocity", !current))
                    refresh = true;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "MaximumDutyCycleValueCurrent", current))
                    refresh = true;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "MaximumDutyCycleValueVelocity", !current))
                    refresh = true;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "DeadBandCurrent", current))
                    refresh = true;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "DeadBandVelocity", !current))
                    refresh = true;
            }
        }

        #endregion
    }
}
