/*
 * Keeps the gantry master sensor's two socket choices, slave and master feedback, which map
 * one-to-one to parameters CA[80] and CA[81]. On init they are either set to defaults or read back
 * from the tool model. On save, both are written to the page model and their names are recorded in
 * _paramsNames.
 */
#region

using SyreLio.Core.PropertyGrid.PropertyGridModels;

#endregion


namespace SyreLio.Tuner.Model.Feedback.Gantry
{
	/// <summary>
/// GantryMasterSensorModel
	/// </summary>
	public class GantryMasterSensorModel : SensorBaseModel
	{
		#region Commutation Offset


		#region Fields

		private SocketEnum _slaveFeedback; //CA[80]
		private SocketEnum _masterFeedback; //CA[81]
        
		#endregion
        
		#region Properties

		
		public SocketEnum SlaveFeedback
		{
			get { return _slaveFeedback; }
			set
			{
				// Returns early on an unchanged value so no change notification is raised; the
				// same guard is used by every setter here.
				if (_slaveFeedback == value) return;
				_slaveFeedback = value;
				OnPropertyChanged("SlaveFeedback", true);
			}
		}

		public SocketEnum MasterFeedback
		{
			get { return _masterFeedback; }
			set
			{
				if (_masterFeedback == value) return;
				_masterFeedback = value;
				OnPropertyChanged("MasterFeedback", true);
			}
		}

		#endregion

		/// <summary>
		/// Ctor.
		/// </summary>
		public GantryMasterSensorModel() : base(SensorID.GantryMaster)
		{
		}

        #endregion
        #region Overrides of SensorModel

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            if (initDefaults)
            {
                SlaveFeedback = SocketEnum.Socket1;
               
                // The default master socket depends on the tuner's feedback configuration: Dual
                // gives Socket4, and any other configuration gives Socket3. Socket3 is also used
                // when the page model is not a TunerPageModel.
                var tuner = PageModel as TunerPageModel;
                if(tuner != null)
                    MasterFeedback = tuner.ConfigModel.FeedbackConfig == FeedbackEnum.Dual ? SocketEnum.Socket4 : SocketEnum.Socket3;
                else
                    MasterFeedback = SocketEnum.Socket3;
            }
            else
            {
                // Reads the stored integers and casts them straight to SocketEnum, so whatever
                // integer the tool model holds becomes the property value.
                SlaveFeedback =(SocketEnum)PageModel.ToolModel.GetBestParamValueAsInteger("CA[80]");
                MasterFeedback =(SocketEnum)PageModel.ToolModel.GetBestParamValueAsInteger("CA[81]");
            }
        }

        protected override void SensorSpecificAfterSave()
        {
            base.PageModel.SafelyUpdateParamByFullName("CA[80]", (int)SlaveFeedback);
            _paramsNames.Add("CA[80]");

            base.PageModel.SafelyUpdateParamByFullName("CA[81]", (int)MasterFeedback);
            _paramsNames.Add("CA[81]");
        }
        #endregion
    }
}
