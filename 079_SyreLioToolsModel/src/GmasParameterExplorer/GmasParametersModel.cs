/*
 * Keeps a Maestro target's parameter tree in step with that target's parameter container.
 * Assigning Target moves four container subscriptions from the previous target to the new one. An
 * all-loaded notice refills every row from the container, and a single-parameter change patches
 * one row. Group changes, and clears outside a connect, mark the model for refresh. The base
 * constructor assigns Target through the override, so the subscriptions exist before this
 * constructor's body runs.
 */
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace SyreLio.Tools.Model.GmasParameterExplorer
{
	public class GmasParametersModel : DeviceParametersModel
	{
		private bool isResetMode;
		private bool isValid;
		private bool onGmasLoad;
		private MaestroTargetModel target;
		public event EventHandler IsValidChanged;
		public GMASParametersContainerWrraper GMASParametersContainerW
		{
			get;
			set;
		}
		/// <summary>
		/// Raises IsValidChanged on every assignment, even when the value does not change.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return this.isValid;
			}
			set
			{
				this.isValid = value;
				this.OnIsValidChanged();
			}
		}
		public bool OnGmasLoad
		{
			get
			{
				return this.onGmasLoad;
			}
			set
			{
				this.onGmasLoad = value;
				this.OnPropertyChanged("OnGmasLoad");
			}
		}
		public override TargetModel Target
		{
			get
			{
				return this.target;
			}
			set
			{
				// Detaching from the old container first stops a replaced target from still
				// updating this tree.
				if (this.target != null)
				{
					this.target.ParameterContainer.ParameterChangedEvent -= new EventHandler<GmasParameterConatinerChangedEventArgs>(this.ParameterContainer_ParameterChangedEvent);
					this.target.ParameterContainer.AllLoadedEvent -= new EventHandler(this.ParameterContainer_AllLoadedEvent);
					this.target.ParameterContainer.GroupParametersChanged -= new EventHandler<GmasGroupParameterContainerChangedEventArgs>(this.ParameterContainer_GroupParametersChanged);
					this.target.ParameterContainer.ParametersCleared -= new EventHandler<ClearGmasParametersEventArgs>(this.ParameterContainer_ParametersCleared);
				}
				// Throws for a TargetModel that is not a MaestroTargetModel; null clears the
				// target and adds no new subscriptions.
				this.target = (MaestroTargetModel)value;
				if (this.target != null)
				{
					this.target.ParameterContainer.ParameterChangedEvent += new EventHandler<GmasParameterConatinerChangedEventArgs>(this.ParameterContainer_ParameterChangedEvent);
					this.target.ParameterContainer.AllLoadedEvent += new EventHandler(this.ParameterContainer_AllLoadedEvent);
					this.target.ParameterContainer.GroupParametersChanged += new EventHandler<GmasGroupParameterContainerChangedEventArgs>(this.ParameterContainer_GroupParametersChanged);
					this.target.ParameterContainer.ParametersCleared += new EventHandler<ClearGmasParametersEventArgs>(this.ParameterContainer_ParametersCleared);
				}
			}
		}
		public GmasParametersModel(MaestroTargetModel target) : base(target)
		{
			this.IsGmasTarget = true;
			// The delegate reads the constructor argument, not the Target property, so it keeps
			// returning that first target's container after Target is reassigned.
			this.GMASParametersContainerW = new GMASParametersContainerWrraper
			{
				GetParametersContainer = (() => (target != null) ? target.ParameterContainer : null)
			};
		}
		private void OnIsValidChanged()
		{
			if (this.IsValidChanged != null)
			{
				this.IsValidChanged(this, EventArgs.Empty);
			}
		}
		private void ParameterContainer_ParametersCleared(object sender, ClearGmasParametersEventArgs e)
		{
			// Clears that happen as part of a connect do not request a refresh.
			if (!e.OnConnect)
			{
				this.NeedRefresh = true;
			}
		}
		private void ParameterContainer_GroupParametersChanged(object sender, GmasGroupParameterContainerChangedEventArgs e)
		{
			this.NeedRefresh = true;
		}
		private void ParameterContainer_AllLoadedEvent(object sender, EventArgs e)
		{
			this.FillGmasValues(this.Data, this.target.ParameterContainer);
		}
		/// <summary>
		/// Walks the tree depth first, skipping info headers. A row is filled only when its
		/// ParentName group and its parameter name both exist in the container; otherwise it keeps
		/// its old value. The value read is stored when the converter for the row's type accepts
		/// it. When the converter rejects it, the row is set to null.
		/// </summary>
		public void FillGmasValues(IList children, GMASParametersContainer gmasParametersFile)
		{
			foreach (IChildrenContainer child in children)
			{
				GmasRow gmasRow = child as GmasRow;
				if (gmasRow != null)
				{
					GroupTypeAndParametersContainer groupTypeAndParametersContainer = null;
					if (gmasParametersFile.Parameters.TryGetValue(gmasRow.ParentName, out groupTypeAndParametersContainer))
					{
						UploadedParameterBase uploadedParameterBase;
						if (groupTypeAndParametersContainer.Parameters.TryGetValue(gmasRow.ParameterName, out uploadedParameterBase))
						{
							TypeConverter converter = TypeDescriptor.GetConverter(gmasRow.ParameterType);
							object value;
							if (uploadedParameterBase.IsArray)
							{
								UploadedParameterArray uploadedParameterArray = uploadedParameterBase as UploadedParameterArray;
								// Only an index above Count skips the row. With Count 3, index 5
								// is skipped, but index 3 goes on to the lookup. A key not found
								// in Values yields the out parameter's default.
								if (uploadedParameterArray.Count < gmasRow.ArrIndex)
								{
									continue;
								}
								uploadedParameterArray.Values.TryGetValue(gmasRow.ArrIndex, out value);
							}
							else
							{
								UploadedParameterSingle uploadedParameterSingle = uploadedParameterBase as UploadedParameterSingle;
								value = uploadedParameterSingle.Value;
							}
							if (converter.IsValid(value))
							{
								gmasRow.Value = value;
							}
							else
							{
								gmasRow.Value = null;
							}
						}
					}
				}
				else
				{
					ParametersExplorerHeader parametersExplorerHeader = child as ParametersExplorerHeader;
					if (!parametersExplorerHeader.IsInfo)
					{
						this.FillGmasValues(child.Children, gmasParametersFile);
					}
				}
			}
		}
		private void ParameterContainer_ParameterChangedEvent(object sender, GmasParameterConatinerChangedEventArgs e)
		{
			// Searches only two levels below the matching group. If the name is never found,
			// nothing is updated.
			IChildrenContainer childrenContainer = this.Data.FirstOrDefault((IChildrenContainer child) => child.Name == e.GroupName);
			if (childrenContainer != null)
			{
				IChildrenContainer foundContainer = null;
				foreach (IChildrenContainer childrenContainer2 in childrenContainer.Children)
				{
					// The break leaves only this inner loop, so the outer loop goes on, and a
					// match under a later child replaces an earlier one.
					foreach (IChildrenContainer childrenContainer3 in childrenContainer2.Children)
					{
						if (childrenContainer3.Name == e.ParameterName)
						{
							foundContainer = childrenContainer3;
							break;
						}
					}
				}
				childrenContainer = foundContainer;
				if (childrenContainer != null)
				{
					// A negative array index marks a single-valued parameter, whose node is itself
					// the row. Otherwise the index selects a child row; for example, index 2
					// updates the third element row.
					if (e.ParameterArrIndex < 0)
					{
						TargetRow targetRow = childrenContainer as TargetRow;
						targetRow.Value = e.NewValue;
						return;
					}
					TargetRow targetRow2 = childrenContainer.Children[e.ParameterArrIndex] as TargetRow;
					targetRow2.Value = e.NewValue;
				}
			}
		}
	}
}
