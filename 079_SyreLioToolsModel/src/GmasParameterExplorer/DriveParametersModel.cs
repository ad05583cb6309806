/*
 * Keeps a single-axis drive's parameter tree in step with that drive's up-to-date parameter
 * container. Assigning Target moves the three container subscriptions from the old target to the
 * new one. An all-loaded notice walks the tree and copies each row's value, a single-parameter
 * update patches one row through the name lookup, and a clear marks the model for refresh. The
 * base constructor assigns Target through the override, so the subscriptions exist before this
 * class's constructor body runs.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public class DriveParametersModel : DeviceParametersModel
	{
		private string error;
		private bool onDriveLoad;
		private int loadedParametersCount;
		private bool requestClose;
		private SingleAxisTargetModel target;
		public event EventHandler RequestCloseEvent;
		public ParametersExplorerHeader CurrentFillingHeader
		{
			get;
			set;
		}
		public string Error
		{
			get
			{
				return this.error;
			}
			set
			{
				this.error = value;
			}
		}
		public bool OnDriveLoad
		{
			get
			{
				return this.onDriveLoad;
			}
			set
			{
				this.onDriveLoad = value;
				this.OnPropertyChanged("OnDriveLoad");
			}
		}
		public int LoadedParametersCount
		{
			get
			{
				return this.loadedParametersCount;
			}
			set
			{
				this.loadedParametersCount = value;
				this.OnPropertyChanged("LoadedParametersCount");
			}
		}
		/// <summary>
		/// Only assigning true raises RequestCloseEvent, and it does so on every such assignment,
		/// even when the flag is already true; false is just stored.
		/// </summary>
		public bool RequestClose
		{
			get
			{
				return this.requestClose;
			}
			set
			{
				this.requestClose = value;
				if (value && this.RequestCloseEvent != null)
				{
					this.RequestCloseEvent(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Lookup by parameter full name, used to route single-parameter updates to their rows.
		/// </summary>
		public Dictionary<string, TargetRow> Parameters
		{
			get;
			private set;
		}
		/// <summary>
		/// The cast throws for any TargetModel that is not a SingleAxisTargetModel. Null passes the
		/// cast, and RegisterEvents then skips it. Unsubscribing first stops the old target's
		/// container from still calling this model.
		/// </summary>
		public override TargetModel Target
		{
			get
			{
				return this.target;
			}
			set
			{
				this.UnRegisterUpdateEvent();
				this.target = (SingleAxisTargetModel)value;
				this.RegisterEvents(value);
			}
		}
		public DriveParametersModel(SingleAxisTargetModel target) : base(target)
		{
			this.IsGmasTarget = false;
			// Runs after the base constructor has already assigned Target and hooked the container
			// events.
			this.Parameters = new Dictionary<string, TargetRow>();
		}
		private void UnRegisterUpdateEvent()
		{
			// On the first assignment, made from the base constructor, the field is still null, so
			// there is nothing to detach.
			if (this.Target != null)
			{
				this.target.UpToDateParamsContainer.ParameterUpdatedEvent -= new ParameterUpdated(this.ParamsContainer_ParameterUpdatedEvent);
				this.target.UpToDateParamsContainer.AllLoadedEvent -= new EventHandler(this.ParamsContainer_AllLoadedEvent);
				this.target.UpToDateParamsContainer.ClearEvent -= new EventHandler(this.UpToDateParamsContainer_ClearEvent);
			}
		}
		private void RegisterEvents(TargetModel value)
		{
			SingleAxisTargetModel singleAxisTargetModel = value as SingleAxisTargetModel;
			if (singleAxisTargetModel != null)
			{
				singleAxisTargetModel.UpToDateParamsContainer.ParameterUpdatedEvent += new ParameterUpdated(this.ParamsContainer_ParameterUpdatedEvent);
				singleAxisTargetModel.UpToDateParamsContainer.AllLoadedEvent += new EventHandler(this.ParamsContainer_AllLoadedEvent);
				singleAxisTargetModel.UpToDateParamsContainer.ClearEvent += new EventHandler(this.UpToDateParamsContainer_ClearEvent);
			}
		}
		private void UpToDateParamsContainer_ClearEvent(object sender, EventArgs e)
		{
			this.NeedRefresh = true;
		}
		private void ParamsContainer_AllLoadedEvent(object sender, EventArgs e)
		{
			// The overall result is discarded here; only the per-header Loaded flags record which
			// subtrees had missing values.
			this.FillValues(this.Data);
		}
		/// <summary>
		/// Walks the tree depth first, filling each row from the container by its full name. It
		/// returns true only when every row it reached found a value; info headers are skipped and
		/// do not count. Each non-info header's Loaded flag reflects only its own subtree. For
		/// example, a header with three rows, one of whose names is unknown, gets Loaded false, and
		/// that false also makes every enclosing call return false, while sibling subtrees keep
		/// their own results.
		/// </summary>
		private bool FillValues(IList children)
		{
			bool result = true;
			foreach (IChildrenContainer childrenContainer in children)
			{
				TargetRow targetRow = childrenContainer as TargetRow;
				if (targetRow != null)
				{
					object value = null;
					if (this.target.UpToDateParamsContainer.GetValueByFullName(targetRow.Name, ref value))
					{
						targetRow.Value = value;
					}
					else
					{
						// A row whose value is not found keeps its previous value.
						result = false;
					}
				}
				else
				{
					ParametersExplorerHeader parametersExplorerHeader = childrenContainer as ParametersExplorerHeader;
					if (!parametersExplorerHeader.IsInfo)
					{
						bool loaded = this.FillValues(childrenContainer.Children);
						(childrenContainer as ParametersExplorerHeader).Loaded = loaded;
						if (!loaded)
						{
							result = false;
						}
					}
				}
			}
			return result;
		}
		private void ParamsContainer_ParameterUpdatedEvent(object sender, ParameterChangedEventArgs args)
		{
			TargetRow targetRow;
			// Names not in the dictionary are ignored.
			if (this.Parameters.TryGetValue(args.FullName, out targetRow))
			{
				targetRow.Value = args.NewValue;
			}
		}
		/// <summary>
		/// Depth-first search that returns the first row whose Name equals fullName, or null.
		/// Unlike FillValues, it also descends into info headers.
		/// </summary>
		private TargetRow FindRowByName(string fullName, IList children)
		{
			foreach (IChildrenContainer childrenContainer in children)
			{
				TargetRow targetRow = childrenContainer as TargetRow;
				if (targetRow != null)
				{
					if (targetRow.Name == fullName)
					{
						return targetRow;
					}
				}
				else
				{
					TargetRow targetRow2 = this.FindRowByName(fullName, childrenContainer.Children);
					if (targetRow2 != null)
					{
						return targetRow2;
					}
				}
			}
			return null;
		}
	}
}
