using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;
using System;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Validates the requested axis count, then resizes the views. Drive and GMAS tools are handled
    /// in different ways.
    /// </summary>
    public class SetNumOfAxisAction : IActionBaseExt<IToolModel>
    {

        MultiAxesMotionBaseToolModel _toolModel;

        public void Execute(IToolModel param)
        {
            if (param != null) _toolModel = param as MultiAxesMotionBaseToolModel;
            if (_toolModel == null) return;

            GeneralSettings generalSettings = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;

            // The valid range is 1 to MultiAxisMaxNumOfColumns. Out-of-range values fall back to
            // the previous count, or to the default if the previous count is also invalid.
            if (_toolModel.CurrentNumOfColumns > generalSettings.MultiAxisMaxNumOfColumns || _toolModel.CurrentNumOfColumns < 1)
            {

                EASApplicationContext.Instance.StatusModel.Error(Resource.IllegalNumOfAxes);

                // PreviousNumOfColumns can be illegle just after the tool View is created (-1)
                if (_toolModel.PreviousNumOfColumns < 0 
                    || _toolModel.PreviousNumOfColumns > generalSettings.MultiAxisMaxNumOfColumns 
                )
                {
                    _toolModel.CurrentNumOfColumns = generalSettings.MultiAxisDefaultNumOfColumns;
                }

                // Restore the PrevNumOfColumn value in 'model' (2.0.4.4);
                else
                {
                    _toolModel.CurrentNumOfColumns = _toolModel.PreviousNumOfColumns;
                }
            }

            // DRIVE & COM: Same design tool instance might not be re-configured // (very limited) 
            if (_toolModel is DriveMultiAxesMotionToolModel)
            {

                // do not have to check 'bulk read configuration' since tools do not change internall
                if (_toolModel.PreviousNumOfColumns != _toolModel.CurrentNumOfColumns)
                {

                    // Here the add and remove calls pass true, unlike the load path.
                    if (_toolModel.PreviousNumOfColumns < _toolModel.CurrentNumOfColumns)
                    {
                        for (int i = _toolModel.PreviousNumOfColumns; i < _toolModel.CurrentNumOfColumns; i++)
                        {
                            _toolModel.AddAxisMotionTool(null, true);
                        }
                    }
                    else if (_toolModel.PreviousNumOfColumns > _toolModel.CurrentNumOfColumns)
                    {
                        for (int i = _toolModel.PreviousNumOfColumns; i > _toolModel.CurrentNumOfColumns; i--)
                        {
                            _toolModel.RemoveAxisMotionTool(true);
                        }
                    }

                    (_toolModel as DriveMultiAxesMotionToolModel).NumOfColumnChangeCompleted();

                }

            }

            // GMAS: Same design tool instance might be re-configured (re-create tools)
            else
            {

                // Each column i gets axis StartFromAxis+i when that axis exists. Columns past the
                // end of the list keep their current target.
                int axisListStartIndex = _toolModel.StartFromAxis;
                for (int i = 0; i < _toolModel.CurrentNumOfColumns; i++)
                {

                    // A view is added only when the list is exactly one short, so views are
                    // created in column order.
                    if (_toolModel.DesignList.Count == i)
                    {
                        _toolModel.AddAxisMotionTool(null, false);
                    }

                    if(_toolModel.AxesList.Count > axisListStartIndex)
                    {
                        _toolModel.DesignList[i].SelectedTarget = _toolModel.AxesList[axisListStartIndex];
                    }
                    axisListStartIndex++;
                }

                // Views beyond the requested count are removed from the list.
                while (_toolModel.DesignList.Count > _toolModel.CurrentNumOfColumns)
                {
                    _toolModel.RemoveAxisMotionTool(false);
                }

                var target = _toolModel.SelectedTarget as IBulkReadClient;
                if (target != null) target.IsBulkReadNeedBeConfigured = true;
            }     
        }

        public void Execute()
        {
        }
    }
}
