/*
 * Backs the edit ribbon tab. It groups four panel view models by name and shares one
 * ProgrammingModel with all of them. Assigning ToolModel removes the weak active-project listener
 * from the previous model, gives the new model to every panel, subscribes to the new model, and
 * calls the active-project handler once. ReceiveWeakEvent forwards events from
 * ActiveProjectWeakEventManager to that handler and returns false for any other manager type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.Ribbons.ViewModel.RibbonTabs.GmasProgramming;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
	/// <summary>
	/// Represents the GMAS programming edit ribbon view model
	/// </summary>
	public class MaestroProgrammingEditRibbonViewModel : RibbonViewModelBase, IToolRibbonTab, System.Windows.IWeakEventListener
	{
		#region Fields

        /// <summary>
        /// Panel view models, keyed by name and filled once in the constructor.
        /// </summary>
        private Dictionary<string, GmasProgrammingPanelBaseVM> _panels; 
        private ProgrammingModel toolModel;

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

		/// <summary>
		/// Initializes a new instance of the <see cref="RibbonTabs.MaestroProgrammingEditRibbonViewModel"/> class.
		/// </summary>
		public MaestroProgrammingEditRibbonViewModel()
		{
            // The panels must exist before ToolModel is assigned, because the setter iterates over
            // them.
            Panels = new Dictionary<string, GmasProgrammingPanelBaseVM>();
            // Dictionary.Add throws on a duplicate key, so each panel name must be distinct.
            Panels.Add("SolutionPanel", new GmasProgrammingSolutionPanelVM());
            Panels.Add("ProjectPanel", new GmasProgrammingProjectPanelVM());
            Panels.Add("EditPanel", new GmasProgrammingEditPanelVM());
            Panels.Add("ContextPanel", new GmasProgrammingContextPanelVM());
		}
		#endregion

		#region IToolRibbonTab

		/// <summary>
		/// Gets or sets the tool model.
		/// </summary>
		public global::SyreLio.Tools.Model.IToolModel ToolModel
		{
			get { return toolModel; }
			set
			{
                // The listener is detached from the outgoing model first, so events from it no
                // longer reach this instance.
                if (toolModel != null)
                {
                    WeakEventManagerBase<ActiveProjectWeakEventManager, ProgrammingModel>.RemoveListener(toolModel, this);
                }

				// The direct cast throws InvalidCastException for any non-null value that is not a
				// ProgrammingModel, while null passes through unchanged.
				toolModel = (ProgrammingModel)value;

                // Each panel receives the same model, null included, so all panels work on one
                // instance.
                foreach (var panel in Panels.Values)
                {
                    panel.ToolModel = toolModel;
                }

                // A listener is registered only for a non-null model. Assigning null leaves this
                // instance with no subscription.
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
            // The sender and event data are passed on unchanged. Returning true marks the event as
            // handled.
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
			get { return "EASII_Infrastructure_Ribbon_IECEditTab"; }
		}

		#endregion

		#endregion
    }
}
