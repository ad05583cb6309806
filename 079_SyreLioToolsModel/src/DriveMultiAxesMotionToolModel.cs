/*
 * Coordinates a multi-axis motion panel whose child axis tools sit in DesignList and whose
 * selectable targets sit in AxesList, with a none placeholder kept at index 0. When the selected
 * targets change, it rebuilds AxesList in name order and reassigns each child's target, filling
 * empty or dropped slots with newly added targets. A no-relate flag is set on the panel and each
 * child while AxesList is rebuilt. Adding or removing a child subscribes or unsubscribes its
 * home-stop event, which is forwarded outward, and raises added or deleted notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Model.Properties;
using SyreLio.Settings.Model.ToolSettings;
using System.Windows;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Tools.Model
{
	public class DriveMultiAxesMotionToolModel : MultiAxesMotionBaseToolModel
	{
		private const int MAX_DEFAULT_WIDTH_INCREASE = 60;
	    private MultiAxesMotionToolSettingsModel _settingsModel;

		public event EventHandler<AxisMotionToolModelChangedEventArgs<AxisMotionToolModel>> AxisMotionToolModelAddedEvent;
		public event EventHandler<AxisMotionToolModelChangedEventArgs<AxisMotionToolModel>> AxisMotionToolModelDeletedEvent;
		public event EventHandler NumOfColumnChangeCompletedEvent;
		public event EventHandler HomeDS402StopEvent;
		public event EventHandler AxesListChanged;
        public event EventHandler LoadStateEvent;
        public event EventHandler SaveStateEvent;

        private Dictionary<string, TargetModel> _availableTargetsMarker;

		public DriveMultiAxesMotionToolModel()
		{
			_availableTargetsMarker = new Dictionary<string, TargetModel>();
			MaxDefaultWidthIncrease = MAX_DEFAULT_WIDTH_INCREASE;
		}

		public override ToolSettingsModel SettingsModel
		{
			get
			{
				// Lazily resolves settings: the entry stored under ID in the current application
				// settings is used if it is a MultiAxesMotionToolSettingsModel; otherwise a new
				// one, with folders reset from the user file settings, replaces that entry, so
				// later reads share the same object.
				if (_settingsModel == null)
				{
					SettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;

					if(settingsModel.ToolSettings.ContainsKey(ID))
						_settingsModel = settingsModel.ToolSettings[ID] as MultiAxesMotionToolSettingsModel;

					if (_settingsModel == null)
					{
						_settingsModel = new MultiAxesMotionToolSettingsModel();
						_settingsModel.ResetFolders(settingsModel.UserFilesSettings);
						settingsModel.ToolSettings[ID] = _settingsModel;
					}
				}

				return _settingsModel;
			}
			set
			{
				// A value of any other settings type becomes null here, so the next get resolves
				// or recreates it.
				_settingsModel = value as MultiAxesMotionToolSettingsModel;
			}
		}

        public void RaiseLoadStateEvent(string path)
        {
            if (LoadStateEvent != null)
            {
                // The path travels as the sender argument with null event data, so handlers must
                // read it from sender.
                LoadStateEvent(path, null);
            }
        }

        public void RaiseSaveStateEvent(string path)
        {
            if (SaveStateEvent != null)
            {
                SaveStateEvent(path, null);
            }
        }

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			//Parameters update on visible changed
			if (Visible)
			{
				// Each axis child re-reads its parameters when the panel becomes visible; other
				// design items are skipped.
				for (int i = 0; i < DesignList.Count; i++)
				{
					if (DesignList[i] is AxisMotionToolModel)
					{
						AxisMotionToolModel currToolModel = DesignList[i] as AxisMotionToolModel;
						currToolModel.SetParameters();
					}
				}
			}
		}

	    public bool NoRelateTargetSelectionChanging { get; set; }


        protected override void OnSelectedTargetsChanged(EventArgs e)
        {
            base.OnSelectedTargetsChanged(e);


            // The flag is set on the panel and each child before AxesList and the child targets
            // are rewritten.
            SetNoRelateTargetSelectionChanging(true);



            // New targets: SkipWhile drops only the leading selected targets already in AxesList
            // and keeps everything after; e.g. selected [A,B,C] with AxesList [none,A,C] yields
            // [B,C], C included.
            var orderedTopRemovedTargets = SelectedTargets
                .SkipWhile(x => AxesList.Any(y => y.Equals(x)))
                .ToList();

            // Dropped targets: AxesList entries other than the none placeholder that are no longer
            // selected.
            var orderedBottomRemovedTargets = AxesList
                .Where(x => x.Name !=
                    Resources.NoneName && !SelectedTargets.Any(y => y.Equals(x)))
                .ToList();


            // An empty list gets the none placeholder, which the reordering below leaves at index
            // 0.
            if (AxesList.Count == 0)
            {
                AxesList.Add(new SingleAxisTargetModel(Resources.NoneName, -1));
            }

 



            // Nothing was added or removed, so the panels keep their targets; the no-relate flag
            // is turned back off on this path.
            if(orderedTopRemovedTargets.Count == 0 && orderedBottomRemovedTargets.Count == 0)
            {
                SetNoRelateTargetSelectionChanging(false);
                return;
            }


            // Snapshot of each child's current target name by position, using the none name where
            // a child has no target.
            var designListSelectedTarges = new List<string>();

            for (int i = 0; i < DesignList.Count; i++)
            {
                designListSelectedTarges.Add(DesignList[i].SelectedTarget == null ? Resources.NoneName : DesignList[i].SelectedTarget.Name);
            }

		    // Name order is the order AxesList takes after the placeholder.
		    var orderedSelectedTargets = SelectedTargets.OrderBy(a => a.Name).ToList();

            // Starts at 1 so index 0 is never removed; i is decremented after RemoveAt so the item
            // that shifts into i is also checked.
            for (var i = 1; i < AxesList.Count; i++)
            {
                if (!orderedSelectedTargets.Any(x => x.Name == AxesList[i].Name))
                {
                    AxesList.RemoveAt(i);
                    i--;
                }
            }
            var count = -1;
	        // Each selected target is moved or inserted to position i + 1, so AxesList ends as the
	        // placeholder followed by the selected targets in name order.
	        for (var i = 0; i < orderedSelectedTargets.Count; i++)
	        {
	            var target = orderedSelectedTargets[i];
	            count = AxesList.IndexOf(target);
                if (count == -1)
	            {
	                AxesList.Insert(i + 1, target);
	            }
	            else
	            {
	                AxesList.Move(count, i + 1);
	            }
	        }



            //Place removed targets into empty slots if not select none
            var curSelectedTargetInserted = 0;
            // A child with no target takes the next new target; a child whose target was dropped
            // takes the next new target, or none once they run out. E.g. snapshot [none, X] with X
            // dropped and new targets [B] becomes [B, none].
            for (var i = 0; i < designListSelectedTarges.Count; i++)
            {
                if (designListSelectedTarges[i] == Resources.NoneName)
                {
                    if (curSelectedTargetInserted < orderedTopRemovedTargets.Count)
                    {
                        designListSelectedTarges[i] = orderedTopRemovedTargets[curSelectedTargetInserted++].Name;
                    }
                }
                else if (orderedBottomRemovedTargets.Any(x => x.Name == designListSelectedTarges[i]))
                {
                    if (curSelectedTargetInserted < orderedTopRemovedTargets.Count)
                    {
                        designListSelectedTarges[i] = orderedTopRemovedTargets[curSelectedTargetInserted++].Name;
                    }
                    else
                    {
                        designListSelectedTarges[i] = Resources.NoneName;
                    }
                }
            }

            // The flag is cleared before the child targets are assigned below.
            SetNoRelateTargetSelectionChanging(false);

            for (var i = 0; i < designListSelectedTarges.Count; i++)
            {
                // Each name is looked up in the rebuilt AxesList; a name with no match assigns
                // null.
                DesignList[i].SelectedTarget =
                AxesList.Where(a => a.Name == designListSelectedTarges[i]).FirstOrDefault();
            }

            // Reached only when targets were added or removed; the early return above skips it.
            if (AxesListChanged != null)
                AxesListChanged(this, null);
        }

	    private void SetNoRelateTargetSelectionChanging(bool noRelate)
	    {
	        for (var i = 0; i < DesignList.Count; i++)
	        {
	            (DesignList[i] as AxisMotionToolModel).NoRelateTargetSelectionChanging
	                = noRelate;
	        }
	        // The children are updated first, then the panel's own flag.
	        NoRelateTargetSelectionChanging = noRelate;
	    }

		public void NumOfColumnChangeCompleted()
		{
			if (NumOfColumnChangeCompletedEvent != null)
				NumOfColumnChangeCompletedEvent(this, null);
		}

	    public override void AddAxisMotionTool(TargetModel target = null, bool reconfigBulkRead = true)
	    {
	        // The new child takes its parameters from this panel before it joins the list.
	        var toolModel = new AxisMotionToolModel();
			SetParameters(toolModel);

	        // With no selected target, AxesList is replaced by a new list holding only the none
	        // placeholder.
	        if (SelectedTarget == null)
	        {
                AxesList = new ObservableCollectionEx<TargetModel>();
                AxesList.Add(new SingleAxisTargetModel(Resources.NoneName, -1));
	        }

            // This subscription is undone in DeactivateAxisMotionTool and in the removed handler,
            // so a child's home-stop reaches this panel's listeners only while the child is
            // attached.
            toolModel.HomeDS402StopEvent += axisMotionToolModel_HomeDS402StopEvent;

            base.AddAxisToList(toolModel, target, reconfigBulkRead);

            if (AxisMotionToolModelAddedEvent != null)
	            AxisMotionToolModelAddedEvent(this, new AxisMotionToolModelChangedEventArgs<AxisMotionToolModel>(toolModel));
	    }

	    protected override void DeactivateAxisMotionTool(AxisMotionBaseToolModel baseModel)
	    {
	        base.DeactivateAxisMotionTool(baseModel);
            var axisMotionToolModel = baseModel as AxisMotionToolModel;
	        if (axisMotionToolModel != null)
	        {
                axisMotionToolModel.HomeDS402StopEvent -= axisMotionToolModel_HomeDS402StopEvent;
	        }
	    }

		/// <summary>
		/// Senders that are not AxisMotionToolModel are ignored; otherwise the handler
		/// unsubscribes, lets the base remove the child, raises the deleted event, and raises the
		/// column-change-completed event unless column changes are suppressed.
		/// </summary>
		public override void axisMotionToolModel_RemovedEvent(object sender, EventArgs e)
		{
			var axisMotionToolModel = sender as AxisMotionToolModel;

			if (axisMotionToolModel == null)
				return;

			axisMotionToolModel.HomeDS402StopEvent -= axisMotionToolModel_HomeDS402StopEvent;

			base.axisMotionToolModel_RemovedEvent(sender, e);

			if (AxisMotionToolModelDeletedEvent != null)
				AxisMotionToolModelDeletedEvent(this, new AxisMotionToolModelChangedEventArgs<AxisMotionToolModel>(sender as AxisMotionToolModel));

			if (!_suppressCurrentNumOfColumnsChanging)
			{
				NumOfColumnChangeCompleted();
			}
		}

		void axisMotionToolModel_HomeDS402StopEvent(object sender, EventArgs e)
		{
			// The child is passed on as sender, so listeners can tell which axis stopped.
			if (HomeDS402StopEvent != null)
			{
				HomeDS402StopEvent(sender, e);
			}
		}


	    public override string HelpKey
	    {
	        // Fixed key used for this tool's help lookup.
	        get { return "DriveMultiAxesMotionToolModel"; }
	    }
	}
}
