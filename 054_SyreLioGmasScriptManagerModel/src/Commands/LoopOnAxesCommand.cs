/*
 * Runs the head of a loop that repeats its body once per selected axis or group. Each run rebuilds
 * the target list from the checked entries of the "Node" property. On first entry it records which
 * body rows carry the "a#" placeholder axis. It then writes the current target's name into those
 * rows and advances CurrentIteration. The matching EndLoopOnAxesCommand reads CurrentIteration and
 * TargetListModel to decide whether to jump back here, and it restores the placeholders through
 * SetOldTargetsValues.
 */
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// A Junction Command which represents entering a Loop structure based on number of axes
    /// </summary>
    public class LoopOnAxesCommand : JunctionCommand
    {
        /// <summary>
        /// Starts at -1, meaning the loop has not been entered. Execute sets it to 0 on entry and
        /// increments it on each pass, so after the n-th pass it equals n. ResetProperties returns
        /// it to -1.
        /// </summary>
        private int _currentIteration = -1;

        /// <summary>
        /// Shows current 'LoopCommand' iteration number.
        /// </summary>
        public int CurrentIteration
        {
            get { return _currentIteration; }
            set { _currentIteration = value; }
        }

        /// <summary>
        /// Holds the command list indices of the body rows whose AxisName was "a#" on first entry.
        /// These are positions, so they only point at the same rows while the list keeps its order
        /// during the loop.
        /// </summary>
        public List<int> IndexRowLoopsCommand
        {
            get;
            set;
        }

        public Dictionary<int, string> OldTargetsValues
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the targets for this run, in the order of the checked Node entries; its count is
        /// the number of passes.
        /// </summary>
        public List<ScriptTargetModel> TargetListModel
        {
            get;
            set;
        }

        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);            
            ArrayListPropItem nodeList = PropertyList.FirstOrDefault(x => x.Name == "Node") as ArrayListPropItem;
            // The list is rebuilt on every pass, so changes to the checked nodes between passes
            // change the count seen here and by the end command.
            this.TargetListModel = new List<ScriptTargetModel>();
            InitTargetList(nodeList, runtimeModel);


            int indexOfBegin = runtimeModel.ScriptModel.CommandList.IndexOf(this); // The row number of this 'Loop command'
            int indexOfEnd = runtimeModel.ScriptModel.CommandList.IndexOf(LabelCommand); // The row number of the 'Label command' we are refering to 

            // This check also catches a label that is missing from the list, because IndexOf then
            // returns -1.
            if (indexOfEnd < indexOfBegin)
            {
                runtimeModel.ErrorMessage = Tools.Model.Properties.Resources.LoopOrder_ErrorMessage;
                runtimeModel.RunningState = GmasScriptRunningState.Error;
                return;
            }

            // If currentIteration < 0, this is the first time we enter this Loop structure.
            if (CurrentIteration < 0)
            {
                // Placeholder rows are located only on first entry, while they still show "a#";
                // later passes overwrite them with axis names.
                SetLoopCommands(runtimeModel.ScriptModel.CommandList, indexOfBegin, indexOfEnd);

                CurrentIteration = 0;
                runtimeModel.CurrentLoopsAxes.Add(this); // Add this current Loop Command to all other Loops (in case we have a "depth" of Loops).
            }

            // The index is CurrentIteration before the increment below, so pass 1 uses target 0
            // and pass 2 uses target 1.
            if (TargetListModel != null && TargetListModel.Count > 0 && CurrentIteration < TargetListModel.Count)
                SetCurrentIterationTarget(TargetListModel[CurrentIteration], runtimeModel.ScriptModel.CommandList, indexOfBegin, indexOfEnd);

            int numberOfIterations = TargetListModel.Count;

            // With no checked targets the body is skipped by jumping straight to the label.
            if (numberOfIterations == 0)
            {
                // No axes to iterate, Command index in ScriptModel is set to Label command of this Loop.
                runtimeModel.GoToCommand(LabelCommand);
            }
            else // More loop iterations are needed
            {
                //expand the loop by one iteration - Command index in ScriptModel is set to the command that follows this Loop command.
                CurrentIteration++;
                runtimeModel.UpdateInfoMessage();
            }
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            CurrentIteration = -1;
        }

        /// <summary>
        /// Called by the end command on every pass. It writes a new item whose DisplayName is "a#"
        /// into each recorded row, so the placeholder is back for the next pass or the next entry.
        /// It does nothing before the first entry, when no rows have been recorded.
        /// </summary>
        public void SetOldTargetsValues(ObservableCollection<ScriptCommand> commandList)
        {
            if (this.IndexRowLoopsCommand == null)
                return;

            for (int i = 0; i < this.IndexRowLoopsCommand.Count; i++)
            {               
                AxisPropItem target = commandList[this.IndexRowLoopsCommand[i]].PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;
                UpdateTarget(target, new ListItemModel() { DisplayName = "a#" });                
            }
        }

        private void SetLoopCommands(ObservableCollection<ScriptCommand> commandList, int begin, int end)
        {
            this.IndexRowLoopsCommand = new List<int>();

            // Only the rows strictly between the loop command and its label are scanned.
            for (int i = begin + 1; i < end; i++)
            {
                if (commandList[i].PropertyList.FirstOrDefault(x => x.Name == "AxisName") != null)
                {
                    AxisPropItem target = commandList[i].PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;
                    if (target != null && target.Value != null && target.Value.DisplayName == "a#")
                        this.IndexRowLoopsCommand.Add(i);
                }
            }
        }

        /// <summary>
        /// For each recorded row, this picks the AxisName choice whose display name equals the
        /// target's name. If several choices match, each is assigned in turn and the last one wins;
        /// if none match, the row keeps its current value. The row's properties are then passed to
        /// SetUU_SupportedProperties with counts units and the loop-on-axes flag set.
        /// </summary>
        private void SetCurrentIterationTarget(ScriptTargetModel CurrentIterationTarget, ObservableCollection<ScriptCommand> commandList, int begin, int end)
        {
            for (int i = begin + 1; i < end; i++)
            {
                if (commandList[i].PropertyList.FirstOrDefault(x => x.Name == "AxisName") != null)
                {
                    AxisPropItem target = commandList[i].PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;
                    if (target != null && this.IndexRowLoopsCommand.Contains(i))
                    {
                        foreach (ListItemModel item in target.ValuesList)
                        {
                            if (item.DisplayName == CurrentIterationTarget.Name)
                                UpdateTarget(target, item);
                        }

                        ScriptCommandFactory.SetUU_SupportedProperties(PositionDisplayUnits.Counts, VelocityDisplayUnits.Counts, commandList[i].PropertyList, fromHandler : false,
                                                                          setLoopOnAxesTrue : true);
                    }
                }
            }
        }

        private void UpdateTarget(AxisPropItem target, ListItemModel item)
        {
            // The property change runs on the WPF dispatcher thread, and Invoke blocks until it
            // completes, so the value is in place before script execution moves on.
            Application.Current.Dispatcher.Invoke(delegate
            {
                if(target != null)                  
                    target.Value = item;
            });
        }

        /// <summary>
        /// Builds a string that is used for messages like "Command 4: Iteration 1".
        /// </summary>
        /// <returns></returns>
        private string GetLoopIterationMessage()
        {
            // Returns an empty string until the first pass has run, because CurrentIteration is
            // then -1 or 0.
            if (CurrentIteration > 0)
            {
                var property = PropertyList.FirstOrDefault(x => x.Name == "IterationsNumber");
                return string.Format(Tools.Model.Properties.Resources.LoopIteration_InfoMessage, CommandCounter, CurrentIteration, (int)property.GetValue());
            }
            return string.Empty;
        }

        /// <summary>
        /// Only entries with IsChecked equal to true count. An entry that already holds a
        /// ScriptTargetModel is used as is. Otherwise, on a Maestro target, its display name is
        /// matched against the controller's axes and each matching axis is converted, so duplicate
        /// names add several targets. Entries that match nothing are dropped.
        /// </summary>
        private void InitTargetList(ArrayListPropItem nodeList, GmasScriptRuntimeModel runtimeModel)
        {
            foreach (ListItemModel listItem in nodeList.Value)
            {
                if (listItem.IsChecked == true)
                {
                    if ((listItem.Value != null) && (listItem.Value is ScriptTargetModel))
                    {
                        this.TargetListModel.Add(listItem.Value as ScriptTargetModel);
                    }
                    else if (runtimeModel.SelectedGmasTarget is MaestroTargetModel)
                    {
                        foreach (TargetModel axis in ((MaestroTargetModel)runtimeModel.SelectedGmasTarget).Axes)
                        {
                            if (listItem.DisplayName == axis.Name)
                            {
                                ScriptTargetModel output = GetScriptTarget(axis);
                                if (output != null)
                                    this.TargetListModel.Add(output);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a script target from a device model. AxisRef defaults to -1 and is replaced only
        /// for groups whose node has an MmcAxis. NumAxes is the axis count for GMAS groups and 0
        /// otherwise.
        /// </summary>
        private ScriptTargetModel GetScriptTarget(ITargetModel target)
        {
            ScriptTargetModel output = new ScriptTargetModel()
            {
                ID = target.ID,
                Name = target.Name,
                IsGroup = (target.TargetType == TargetType.Group),
                AxisRef = -1,
                NumAxes = (target is GMASGroupTargetModel == true) ? (target as GMASGroupTargetModel).Axes.Count : 0
            };

            if (target is GMASNetworkTargetModel == true)
            {
                // The device's unit values are cast to the script's unit enums, so the two enums
                // must share numeric values.
                output.PositionDisplayUnits = (PositionDisplayUnits)(target as GMASNetworkTargetModel).PositionDisplayUnits;
                output.VelocityDisplayUnits = (VelocityDisplayUnits)(target as GMASNetworkTargetModel).VelocityDisplayUnits;
            }

            if (output.IsGroup)
            {
                IGmasNodeModel gmasGroup = target as IGmasNodeModel;

                if (gmasGroup != null && gmasGroup.MmcAxis != null)
                    output.AxisRef = gmasGroup.MmcAxis.AxisReference;
            }

            return output;
        }
    }
}
