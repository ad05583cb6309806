/*
 * Supplies a units page with combo lists of position and velocity display units and refreshes its
 * model from the drive. The constructor fills both lists from their enum types and the resource
 * strings. RegisterModelEvents subscribes to model parameter changes and, for a
 * GroupUnitsPageModel, gives the model copies of the lists. GetDriveData reads values only while
 * the page is enabled and only for certain update sources.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Controller.Command;
using SyreLio.Core;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.WPF;
using SyreLio.GmasConfigurator.Model;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.GmasConfigurator.ViewModel.Properties;
using Common.Logging;

namespace SyreLio.GmasConfigurator.ViewModel
{
	public class GroupUnitsPageVM : GmasConfiguratorPageVM
	{
        private static readonly ILog Log = LogManager.GetLogger(typeof(GroupUnitsPageVM));

		private ObservableCollection<ComboObject> _velocityUnitsName;
		private ObservableCollection<ComboObject> _positionUnitsName;

		public ObservableCollection<ComboObject> VelocityUnitsName
		{
			get => _velocityUnitsName;
			set
			{
				if (_velocityUnitsName != value)
				{
					_velocityUnitsName = value;
					RaisePropertyChanged("VelocityUnitsName");
				}
				
			}
		}

		public ObservableCollection<ComboObject> PositionUnitsName
		{
			get => _positionUnitsName;
			set
			{
				if (_positionUnitsName != value)
				{
					_positionUnitsName = value;
					RaisePropertyChanged("PositionUnitsName");
				}
				
			}
		}

		public GroupUnitsPageVM()
		{
			PropertyNames = new List<string>();
			ID = GmasConfiguratorPageModelID.GroupUnits; // identify this page
			InitUnitsLists();
		}
		
		private void InitUnitsLists()
		{
			PositionUnitsName = new ObservableCollection<ComboObject>();
			ComboListGenerator.SetupComboBox(PositionUnitsName, typeof(PositionDisplayUnits), Resources.ResourceManager);
			RaisePropertyChanged("PositionUnitName");

			VelocityUnitsName = new ObservableCollection<ComboObject>();
			ComboListGenerator.SetupComboBox(VelocityUnitsName, typeof(VelocityDisplayUnits), Resources.ResourceManager);
			RaisePropertyChanged("VelocityUnitsName");

		}

		protected override void RegisterModelEvents()
		{
			Model.ParameterChanged += ModelParameterChanged;

			// Only a GroupUnitsPageModel receives the lists; any other model gets just the event
			// subscription.
			if (Model is GroupUnitsPageModel groupModel)
			{
				// The loop stops at Count - 1, so the model gets every entry except the last: with
				// five entries, indices 0 to 3 are copied, and an empty list gives an empty copy.
				var itemsNumber = PositionUnitsName.Count;
				var tempPosList = new ObservableCollection<ComboObject>();
				for (int i = 0; i < itemsNumber - 1; i++)
				{
					var item = PositionUnitsName[i];
					tempPosList.Add(item);
				}

				groupModel.PositionUnitsName = tempPosList;

				itemsNumber = VelocityUnitsName.Count;
				var tempVelList = new ObservableCollection<ComboObject>();
				for (int i = 0; i < itemsNumber - 1; i++)
				{
					var item = VelocityUnitsName[i];
					tempVelList.Add(item);
				}

				groupModel.VelocityUnitsName = tempVelList;
			}
		}

		protected override void UnRegisterModelEvents()
		{
			// Detaching here mirrors the subscription in RegisterModelEvents, so changes from a
			// replaced model no longer reach this page.
			Model.ParameterChanged -= ModelParameterChanged;
		}

		public override void GetDriveData(UpdateSource source)
		{
			if (!Enabled)
			{
				return;
			}
			// Any other update source returns without reading from the drive.
			switch (source)
			{
				case UpdateSource.SelectedTargetChanged:
				case UpdateSource.TargetConnection:
				case UpdateSource.RevertCalled:
					break;
				default:
					return;
			}

			// The model gets the parameter names before it reads anything.
			Model.ParamNames = ParamNames;
			Model.ParamPropertyNames = ParamPropertyNames;
			if (Model is GroupUnitsPageModel model)
			{
				// Arrays are prepared first, then ranges are read, then the registered command
				// reads group parameters with this page as argument, and the units index is set
				// last; if no command is registered, the null check skips the read.
				model.InitializationArrays(); //verify that model's arrays are initialized
				Model.GetRangeParameter();
				var command = CommandRepository.Instance.GetCommand("ReadGroupParametersCommand");
				command?.Execute(this);
				model.GetUnitsIndexNew();
			}
		}

		private void ModelParameterChanged(string changedParamName, object value)
		{
			SafelyUpdateParamByFullName(changedParamName, value);
		}

		public override TypePageEnum TypePage()
		{
			return TypePageEnum.Group;
		}
	}
}
