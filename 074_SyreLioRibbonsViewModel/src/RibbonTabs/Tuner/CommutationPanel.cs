/*
 * Ribbon panel that exposes the sensor calibration tree of the tool model for binding. The tree is
 * read each time the base class subscribes to tool-model events, and the change is announced
 * through property change notification.
 */
using SyreLio.Tuner.Model.SensorCalibration;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    public class CommutationPanel : TunerPanelBase
    {
        private SensorCalibrationTreeModel _treeSensor;

        public override string Name
        {
            get { return "CommutationPanel"; }
        }

		protected override void SubscribeToolModelEvents()
		{
			base.SubscribeToolModelEvents();

            TreeSensor = ToolModel.GenericModel.SensorCalibrationData.SensorCalibrationTree;
		}
        public SensorCalibrationTreeModel TreeSensor
        {
            get { return _treeSensor; }
            set
            {
                _treeSensor = value;
                OnPropertyChanged("TreeSensor");
            }
        }
    }
}
