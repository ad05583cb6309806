using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Reset number of Axis Design tools when Multi Axes Motion is loaded from a file 
    /// </summary>
    public class ResetNumOfAxisAction : IActionBaseExt<IToolModel>
    {

        /// <summary>
        /// Kept between calls: a null param reuses the previous model.
        /// </summary>
        MultiAxesMotionBaseToolModel _toolModel;

        public void Execute(IToolModel param)
        {
            if (param != null) _toolModel = param as MultiAxesMotionBaseToolModel;
            if (_toolModel == null) return;

            // Initialize CurrentNumOfColumns,
            // when previous state files of the tool don't have MultiAxisDefaultNumOfColumns value saved in 'omem' file,
            // because MultiAxisDefaultNumOfColumns had been defined later. (2.0.4.4) 
            if (_toolModel.CurrentNumOfColumns < 0)
            {
                // A negative count means no value was loaded, so the configured default is used
                // instead.
                _toolModel.CurrentNumOfColumns = MainModel.GetInstance().SettingsModel.GeneralSettings.MultiAxisDefaultNumOfColumns;
            }


            // Adds or removes views one at a time until the count matches. For example, going from
            // 2 to 5 adds 3 views.
            if (_toolModel.PreviousNumOfColumns < _toolModel.CurrentNumOfColumns)
            {
                for (int i = _toolModel.PreviousNumOfColumns; i < _toolModel.CurrentNumOfColumns; i++)
                {
                    _toolModel.AddAxisMotionTool(null, false);
                }
            }
            else if (_toolModel.PreviousNumOfColumns > _toolModel.CurrentNumOfColumns)
            {
                for (int i = _toolModel.PreviousNumOfColumns; i > _toolModel.CurrentNumOfColumns; i--)
                {
                    _toolModel.RemoveAxisMotionTool(false);
                }
            }

            // The view set changed, so the target's bulk read must be set up again.
            var target = _toolModel.SelectedTarget as IBulkReadClient;
            if (target != null) target.IsBulkReadNeedBeConfigured = true;

        }

        public void Execute()
        {
        }
    }
}
