/*
 * Backs the build-and-run ribbon tab. It groups four panel view models by name and shares one
 * ProgrammingModel with all of them. Assigning ToolModel moves the active-project weak-event
 * subscription from the old model to the new one, pushes the model to every panel, and then calls
 * the active-project handler once. ReceiveWeakEvent sends events from
 * ActiveProjectWeakEventManager to that same handler.
 */
using System;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming;
using System.Collections.Generic;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
	/// <summary>
	/// Represents the GMAS programming build and run ribbon view model.
	/// </summary>
	public class MaestroProgrammingBuildRunRibbonViewModel : RibbonViewModelBase, IToolRibbonTab, System.Windows.IWeakEventListener
	{
        #region Fields

        /// <summary>
        /// This is null when the assigned tool model is not a ProgrammingModel.
        /// </summary>
        private ProgrammingModel toolModel;
        private Dictionary<string, GmasProgrammingPanelBaseVM> _panels;

        #endregion

        public Dictionary<string, GmasProgrammingPanelBaseVM> Panels
        {
            get { return _panels; }
            set
            {
                _panels = value;
                this.OnPropertyChanged("Panels");
            }
        }

        #region Construction

        public MaestroProgrammingBuildRunRibbonViewModel()
		{
            // Dictionary.Add throws on a duplicate key, so each panel name must be distinct.
            Panels = new Dictionary<string, GmasProgrammingPanelBaseVM>();
            Panels.Add("BuildPanel", new GmasProgrammingBuildPanelVM());
            Panels.Add("DebugPanel", new GmasProgrammingDebugPanelVM());
            Panels.Add("BreakpointsPanel", new GmasProgrammingBreakpointsPanelVM());
            Panels.Add("FindPanel", new GmasProgrammingFindPanelVM());
		}
		#endregion

        #region IToolRibbonTab

        public global::SyreLio.Tools.Model.IToolModel ToolModel
        {
            get { return toolModel; }
            set
            {
                // The old model is unsubscribed before the field is replaced, so it stops
                // delivering active-project events here.
                if (toolModel != null)
                {
                    WeakEventManagerBase<ActiveProjectWeakEventManager, ProgrammingModel>.RemoveListener(toolModel, this);
                }

                // The "as" conversion gives null for other IToolModel types. The panels then
                // receive null, and no listener is added.
                toolModel = value as ProgrammingModel;

                // Every panel receives the new model, null included, before the new subscription
                // is made.
                foreach (var panel in Panels.Values)
                {
                    panel.ToolModel = toolModel;
                }

                if (toolModel != null)
                {
                    WeakEventManagerBase<ActiveProjectWeakEventManager, ProgrammingModel>.AddListener(toolModel, this);
                    OnActiveProjectChanged(null, EventArgs.Empty);
                }
            }
        }


        #endregion

        #region IWeakEventListener

		/// <summary>
		/// Receives events from the weak event manager.
		/// </summary>
		/// <param name="managerType">The type of the weak event manager.</param>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event data.</param>
		/// <returns></returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only active-project events are handled. For any other manager type this returns
            // false, which reports the event as not handled.
            if (managerType == typeof(ActiveProjectWeakEventManager))
            {
                OnActiveProjectChanged(sender, e);
                return true;
            }
            return false;
        }

        #endregion

        #region Private Methods

        private void OnActiveProjectChanged(object sender, EventArgs e)
        {
        }

        #endregion

		#region ToolRibbonVM

        #region RibbonViewModelBase

		public override string HelpKey
		{
			// This fixed key identifies the help topic for this tab.
			get { return "EASII_Infrastructure_Ribbon_IECBuildTab"; }
		}

		#endregion

		#endregion
	}
}
