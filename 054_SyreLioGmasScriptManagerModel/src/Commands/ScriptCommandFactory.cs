/*
 * Builds script commands for the script editor and refills their property grids with choices taken
 * from the tool model: axis targets, node arrays, parameters and variables. CreateScriptCommand
 * clones a repository prototype for a new command. LoadScriptCommand clones the repository
 * template and copies onto it the values of a command read from a file. ActivateCommand adjusts a
 * command already in a script, refills its lists and reruns each property's change handler. The
 * Set* helpers share one pattern: read the property's current value, replace its ValuesList, then
 * reselect a matching entry by name or number, usually with FromSetModel raised around handler
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using SyreLio.Target.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Communication.Base;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.PropertyHandlers;
using System.Collections.ObjectModel;
using SyreLio.Core.PropertyGrid;
using Microsoft.Practices.Prism.Events;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Properties;
using SyreLio.Core.Base.Elements;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.UI.WPF.UserUnits;
using System.Collections.Specialized;
using Microsoft.Practices.Prism;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.ErrorProcessing;



namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// Holds no instance state; the only shared data is the constant below, and other state is read
    /// from or written to the script and tool models passed in.
    /// </summary>
    public class ScriptCommandFactory
    {
        /// <summary>
        /// Compared with command.Name in both the create and load paths to decide whether the
        /// NcType and McsToAcsFuncID array entries receive default values.
        /// </summary>
        public const string SET_KINEMATIC_NAME = "Set Kinematic Transform";
        /// <summary>
        /// Works on a clone, so the prototype is never changed. Junction commands always get a
        /// counter and their Node and parameter choices. Other commands are filled only when
        /// fillAllProperties is set. Dependent commands then get their axis target, and the
        /// command's own create handler runs last, against SelectedGmasTarget.
        /// </summary>
        public static ScriptCommand CreateScriptCommand(ScriptCommand prototype, bool fillAllProperties, GmasScriptModel scriptModel,
            AxesManager axesManager, IList<ITargetModel> toolModelAxisTargets, ITargetModel selectedAxisTarget, ITargetModel SelectedGmasTarget,
            ScriptTargetModel selectedOldTarget = null)
        {
            // The exact runtime type is the key for CommandCounters, so each junction subtype
            // numbers its commands separately from the others.
            Type type = prototype.GetType();
            ScriptCommand command = (ScriptCommand)prototype.Clone();
            if (prototype is JunctionCommand)
            {
                int newCommandCounter = 1;
                // Collects the counters already used by commands of this exact type in the script.
                var integers = (from jumpCommand in scriptModel.CommandList where jumpCommand.GetType() == type select (jumpCommand as JunctionCommand).CommandCounter).ToArray();
                if (scriptModel.CommandCounters.ContainsKey(type))
                {
                    // Reuses the lowest gap first. With a stored counter of 4 and used counters
                    // [1,2,4], the missing list is [3], so the new command gets 3 and the stored
                    // counter stays 4. With [1,2,3,4] there is no gap, so it gets 5 and the stored
                    // counter becomes 5.
                    List<int> missingNumbers = Enumerable.Range(1, scriptModel.CommandCounters[type]).Except(integers).ToList();
                    if (missingNumbers.Count > 0)
                    {
                        newCommandCounter = missingNumbers[0];
                    }
                    else
                    {
                        newCommandCounter = integers.Length + 1;
                        scriptModel.CommandCounters[type] = newCommandCounter;
                    }
                }
                else {
                    // This is the first junction of this type, so it takes counter 1 and that
                    // number is recorded.
                    scriptModel.CommandCounters[type] = newCommandCounter;
                }
                (command as JunctionCommand).CommandCounter = newCommandCounter;

                // Only junctions flagged IsSetParameters get their parameter properties filled.
                if ((command as JunctionCommand).IsSetParameters)
                {
                    SetParameterProperties(scriptModel, command.PropertyList);
                }

                // The Node list offers every target that is neither a group nor an IO network
                // drive, as built by SetAxesArray.
                IPropItem nodeProp = command.PropertyList.FirstOrDefault(x => x.Name == "Node");
                if (nodeProp != null)
                {
                    SetAxesArray(toolModelAxisTargets, nodeProp, scriptModel.AxesManager);
                }
                IPropItem numOfAxisProproty = command.PropertyList.FirstOrDefault(x => x.Name == "NumAxes");
                if (numOfAxisProproty != null && selectedAxisTarget!=null)
                {
                    // NumAxes is set to the number of entries offered in the Node list, not to the
                    // number of checked entries, and it is left editable.
                    numOfAxisProproty.SetValue(nodeProp.ValuesList.Count);
                    numOfAxisProproty.IsReadOnly = false;
                }
            }

            else
            {
                // fill all properties
                if (fillAllProperties)
                {
                    // The grid's Name property shows the prototype's name.
                    IPropItem nameProperty = command.PropertyList.FirstOrDefault(x => x.Name == "Name");
                    if (nameProperty != null)
                    {
                        nameProperty.SetValue(prototype.Name);
                    }

                    // For the kinematic transform command, array entries with no value get the
                    // defaults set by the two SetDefault helpers.
                    if (command.Name == SET_KINEMATIC_NAME)
                    {
                        IPropItem ncTypeProperty = command.PropertyList.FirstOrDefault(x => x.Name == "NcType");
                        if (ncTypeProperty != null)
                        {
                            SetDefaultNcTypeProperty(ncTypeProperty);
                        }

                        IPropItem mcsToAcsFuncIDProperty = command.PropertyList.FirstOrDefault(x => x.Name == "McsToAcsFuncID");
                        if (mcsToAcsFuncIDProperty != null)
                        {
                            SetDefaultMcsToAcsFuncIDProperty(mcsToAcsFuncIDProperty);
                        }
                    }

                    // Matches by substring, so every property whose name contains "Node" gets its
                    // axis list, not only one named exactly "Node".
                    var NodeProp = from axisbproperty1 in command.PropertyList where axisbproperty1.Name.Contains("Node") select axisbproperty1;

                    foreach (var axisProperty in NodeProp)
                    {
                        SetAxesArray(toolModelAxisTargets, axisProperty, scriptModel.AxesManager);
                    }

                    // Non-junction commands always get parameter choices when filling; junctions
                    // get them only through the IsSetParameters branch above.
                    SetParameterProperties(scriptModel, command.PropertyList);
                }
            }
            // fill all properties
            if (fillAllProperties)
            {
                // The target is chosen in this order: selectedAxisTarget mapped through the axes
                // manager, then selectedOldTarget as given, otherwise null.
                if (prototype is IDependentCommand)
                {
                    ScriptTargetModel scriptAxisTarget = null;
                    if (selectedAxisTarget != null)
                    {
                        scriptAxisTarget = axesManager.GetScriptTarget(selectedAxisTarget);
                    }
                    else if (selectedOldTarget != null)
                    {
                        scriptAxisTarget = selectedOldTarget;
                    }
                    (command as IDependentCommand).AxisTarget = scriptAxisTarget;

                    // setSelectedValue is true here, so axis properties that are not additional
                    // preselect selectedAxisTarget.
                    SetAxisProperties(toolModelAxisTargets, selectedAxisTarget, command.PropertyList, true, axesManager, selectedOldTarget);

                    // has NumAxes property
                    IPropItem numOfAxisProproty = command.PropertyList.FirstOrDefault(x => x.Name == "NumAxes");
                    if (numOfAxisProproty != null && selectedAxisTarget != null)
                    {
                        // NumAxes takes the axis count of the selected target, which is read as a
                        // group model whenever this property exists.
                        numOfAxisProproty.SetValue(((GMASGroupTargetModel)selectedAxisTarget).Axes.Count);
                    }
                }

                if (prototype is FunctionBlockCommand)
                {
                    // Function blocks get their Variable choices from the script context.
                    SetVariableProperty(scriptModel, command.PropertyList);
                }
            }
            // The create handler runs after every list and value above is filled, so it works on
            // the populated property list.
            IScriptCommandHandler createCommandHandler = command.CreateCommandHandler;
            if (createCommandHandler != null)
            {
                createCommandHandler.Execute(command.PropertyList, SelectedGmasTarget);
            }
            return command;
        }

        /// <summary>
        /// Starts from a fresh clone of the repository template, so the property set always follows
        /// the current definition. File values are copied only onto properties with matching names.
        /// File properties the template lacks are dropped, and template properties the file lacks
        /// keep their template values.
        /// </summary>
        public static ScriptCommand LoadScriptCommand(ScriptCommand repositoryCommand, ScriptCommand fileCommand, ITargetModel gmasTarget)
        {
            ScriptCommand chosenCommand = (ScriptCommand)repositoryCommand.Clone();

            // The create handler runs before the file values are copied, so for matching names the
            // file's values replace whatever it set.
            if (chosenCommand.CreateCommandHandler != null)
            {
                chosenCommand.CreateCommandHandler.Execute(chosenCommand.PropertyList, gmasTarget);
            }

            chosenCommand.Comment = fileCommand.Comment;
            chosenCommand.IsCommented = fileCommand.IsCommented;

            // For commands with this marker property, NumAxes and Name are copied first and the
            // NumAxes change handler is run. Any properties the handler builds for that count
            // therefore exist before the name-by-name copy below. The file command must contain
            // NumAxes and Name, since First throws otherwise.
            var isFromLoadScriptProperty = chosenCommand.PropertyList.FirstOrDefault(x => x.Name == "IsFromLoadScriptProperty");
            if (isFromLoadScriptProperty != null)
            {
                IPropItem numAxes = chosenCommand.PropertyList.FirstOrDefault(x => x.Name == "NumAxes");
                if (numAxes != null)
                {
                    numAxes.SetValue(fileCommand.PropertyList.First(x => x.Name == "NumAxes").GetValue());
                    chosenCommand.PropertyList.First(x => x.Name == "Name").SetValue(fileCommand.PropertyList.First(x => x.Name == "Name").GetValue());
                    // FromSetModel is raised only for the handler call and cleared right after,
                    // the same pattern ExecHandler uses.
                    numAxes.FromSetModel = true;
                    bool refresh;
                    numAxes.PropItemChangedHandler.Execute(numAxes, chosenCommand.PropertyList, out refresh);
                    numAxes.FromSetModel = false;
                }
            }

            foreach (var property in chosenCommand.PropertyList)
            {
                // A name may occur more than once in a property list, so all file properties with
                // this name are gathered.
                var fileProperties = fileCommand.PropertyList.Where(x => x.Name == property.Name).ToList();
                if (fileProperties.Any())
                {
                    IPropItem fileProperty = null;
                    if (fileProperties.Count > 1)
                    {
                        // Duplicates are paired by position: the nth template property with a name
                        // takes the nth file property with that name. For example, the second of
                        // three template "X" properties takes the second file "X".
                        var templateProperties = chosenCommand.PropertyList.Where(x => x.Name == property.Name).ToList();
                        fileProperty = fileProperties[templateProperties.IndexOf(property)];
                    }
                    else
                    {
                        fileProperty = fileProperties[0];
                    }
                    if (fileProperty != null)
                    {
                        // For properties that offer choices, a single item is copied only if its
                        // Value equals one of the current choices. A file entry naming a target or
                        // parameter that is no longer offered leaves the template value in place.
                        // Any enumerable value, such as an array of node items, is copied as it
                        // is, and other values are ignored.
                        var item = fileProperty.GetCurrentValue() as ListItemModel;
                        if (property.ValuesList != null && property.ValuesList.Count > 0)
                        {
                            if (item != null)
                            {
                                if (property.ValuesList.Any(_item => _item.Value.Equals(item.Value)))
                                {
                                    property.SetValue(fileProperty.GetCurrentValue());
                                }
                            }
                            else
                            {
                                var values = fileProperty.GetCurrentValue() as System.Collections.IEnumerable;
                                if (values != null)
                                {
                                    property.SetValue(fileProperty.GetCurrentValue());
                                }
                            }
                        }
                        else
                        {
                            // Properties without a choice list take the file value directly.
                            property.SetValue(fileProperty.GetCurrentValue());
                        }
                        // Copies the file's expansion state so the grid opens as it was saved.
                        property.IsExpanded = fileProperty.IsExpanded;
                        property.IsParentExpanded = fileProperty.IsParentExpanded;

                        // Unit-aware properties keep the file's script unit and its unit text, so
                        // the copied number stays paired with the unit it was saved in.
                        IUUSupportedPropItem uuSupportedProp = property as IUUSupportedPropItem;
                        if (uuSupportedProp != null)
                        {
                            IUUSupportedPropItem fileUUSupportedProp = fileProperty as IUUSupportedPropItem;

                            if (fileUUSupportedProp != null)
                            {
                                uuSupportedProp.ScriptUnitType = fileUUSupportedProp.ScriptUnitType;
                            }
                            property.SecondDescription = fileProperty.SecondDescription;
                        }
                    }
                }
            }

            // Junctions keep the counter from the file instead of a new one, which assumes the
            // file command is a JunctionCommand as well.
            JunctionCommand junctionCommand = chosenCommand as JunctionCommand;
            if (junctionCommand != null)
            {
                junctionCommand.CommandCounter = (fileCommand as JunctionCommand).CommandCounter;
            }
            else
            {
                // Other commands get the repository name back, replacing whatever the copy loop
                // wrote. The kinematic defaults are applied after the copy, so entries the file
                // left null still receive a value.
                IPropItem nameProperty = chosenCommand.PropertyList.FirstOrDefault(x => x.Name == "Name");
                if (nameProperty != null)
                {
                    nameProperty.SetValue(repositoryCommand.Name);
                }

                if (chosenCommand.Name == SET_KINEMATIC_NAME)
                {
                    IPropItem ncTypeProperty = chosenCommand.PropertyList.FirstOrDefault(x => x.Name == "NcType");
                    if (ncTypeProperty != null)
                    {
                        SetDefaultNcTypeProperty(ncTypeProperty);
                    }

                    IPropItem mcsToAcsFuncIDProperty = chosenCommand.PropertyList.FirstOrDefault(x => x.Name == "McsToAcsFuncID");
                    if (mcsToAcsFuncIDProperty != null)
                    {
                        SetDefaultMcsToAcsFuncIDProperty(mcsToAcsFuncIDProperty);
                    }
                }
            }

            // The axis target comes from the file command, which is assumed to be dependent as
            // well.
            if (chosenCommand is IDependentCommand)
            {
                (chosenCommand as IDependentCommand).AxisTarget = (fileCommand as IDependentCommand).AxisTarget;
            }

            return chosenCommand;

        }

        /// <summary>
        /// Returns quietly when there is no model. Otherwise the Variable choices are rebuilt from
        /// model.ScriptContext. The earlier variable is reselected by name, or the first variable
        /// is chosen when there was none. If the earlier name is no longer present, SetValue is not
        /// called.
        /// </summary>
        public static void SetVariableProperty(GmasScriptModel model, Collection<IPropItem> propertyList)
        {
            if (model == null)
            {
                return;
            }
            IPropItem prop = propertyList.FirstOrDefault(x => x.Name == "Variable");

            if (prop != null)
            {
                BetterObservableCollection<ListItemModel> tmpCol = new BetterObservableCollection<ListItemModel>();
                // Read before ValuesList is replaced; a value that is not a ScriptVariable counts
                // as no selection here.
                ScriptVariable selectedValue = prop.GetValue() as ScriptVariable;
                ListItemModel tmpSelectedItem = null;
                foreach (var varible in model.ScriptContext)
                {
                    var listItem = new ListItemModel
                    {
                        Value = varible,
                        DisplayName = varible.VariableName
                    };

                    tmpCol.Add(listItem);
                }
                prop.ValuesList = tmpCol;

                if (selectedValue != null)
                {
                    // Matching by VariableName rather than by reference reselects a variable even
                    // when the context holds a new object with the same name.
                    tmpSelectedItem = tmpCol.Where(i => i.DisplayName == selectedValue.VariableName).FirstOrDefault();
                }
                else if (tmpCol.Count > 0)
                {
                    tmpSelectedItem = tmpCol[0];
                }

                if (tmpSelectedItem != null)
                {
                    prop.SetValue(tmpSelectedItem);
                }
            }
        }

        /// <summary>
        /// Treats each AxisPropItem in turn: the choice list is rebuilt from the targets allowed by
        /// AxisTargetType, each mapped to its ScriptTargetModel. An entry is selected when it
        /// matches selectedAxisTarget (only if setSelectedValue is set and the property is not
        /// additional) or the property's previous target, both by name. When nothing matches, the
        /// property is marked invalid.
        /// </summary>
        public static void SetAxisProperties(IList<ITargetModel> toolModelAxisTargets, ITargetModel selectedAxisTarget, Collection<IPropItem> propertyList, bool setSelectedValue,
            AxesManager axesManager, ScriptTargetModel selectedOldTarget = null)
        {
            List<IPropItem> axisPropList = propertyList.Where(x => x is AxisPropItem).ToList();
            foreach (var property in axisPropList)
            {
                // selectedOldTarget is set before the current value is read on the next lines, so
                // the name match below is made against it.
                if (selectedOldTarget != null)
                {
                    var tmpItem = new ListItemModel
                    {
                        Value = selectedOldTarget,
                        DisplayName = selectedOldTarget.Name
                    };
                    property.SetValue(tmpItem);
                }
                AxisPropItem axisProperty = property as AxisPropItem;
                // Read before the list is replaced, because the old entries are discarded.
                ScriptTargetModel selectedTarget = property.GetValue() as ScriptTargetModel;
                axisProperty.ValuesList = new BetterObservableCollection<ListItemModel>();

                IEnumerable<ITargetModel> collection = null;

                // AllTypes admits groups and admits IO drives only with SupportIO. Single excludes
                // groups, applies the same IO rule, and admits a target only if it is an
                // IsGallerexDrive network target unless SupportNonGallerexDevice is set.
                // SingleNotVirtual also drops targets whose Nnc is Vdm. Group admits only groups.
                switch (axisProperty.AxisTargetType)
                {
                    case AxisTargetTypes.AllTypes:
                        if (axisProperty.SupportIO)
                        {
                            collection = toolModelAxisTargets;
                        }
                        else
                        {
                            collection = toolModelAxisTargets.Where(x => x.TargetType != TargetType.DriveIOGMASNetwork);
                        }
                        break;
                    case AxisTargetTypes.Single:
                        // The cast is used only when non-Gallerex devices are not supported; a
                        // target that is not a network target then throws a
                        // NullReferenceException.
                        collection = toolModelAxisTargets.Where(x => x.TargetType != TargetType.Group && (axisProperty.SupportIO || x.TargetType != TargetType.DriveIOGMASNetwork) && (axisProperty.SupportNonGallerexDevice || (x as GMASNetworkTargetModel).IsGallerexDrive));
                        break;
                    case AxisTargetTypes.SingleNotVirtual:
                        collection = toolModelAxisTargets.Where(x => x.TargetType != TargetType.Group && ((x as GMASNetworkTargetModel).Parameters.Nnc != NNC.Vdm) && (axisProperty.SupportIO || x.TargetType != TargetType.DriveIOGMASNetwork) && (axisProperty.SupportNonGallerexDevice || (x as GMASNetworkTargetModel).IsGallerexDrive));
                        break;
                    case AxisTargetTypes.Group:
                        collection = toolModelAxisTargets.Where(x => x.TargetType == TargetType.Group);
                        break;
                }

                bool haveValue = false;
                foreach (var model in collection)
                {
                    ScriptTargetModel scriptModel = axesManager.GetScriptTarget(model);
                    var tmpItem = new ListItemModel
                    {
                        Value = scriptModel,
                        DisplayName = scriptModel.Name
                    };
                    axisProperty.ValuesList.Add(tmpItem);

                    // Both conditions can hold for different entries. If selectedAxisTarget is A1
                    // and the previous value was A2, both A1 and A2 are passed to SetValue in list
                    // order, so whichever comes later in the list stays selected.
                    if ((setSelectedValue && !axisProperty.IsAdditional
                        && selectedAxisTarget != null && selectedAxisTarget.Name == model.Name) ||
                        (selectedTarget != null && selectedTarget.Name == model.Name))
                    {
                        haveValue = true;
                        // when from commands editor - use set value from setModel - no change
                        axisProperty.FromSetModel = true;
                        axisProperty.SetValue(tmpItem);
                        axisProperty.FromSetModel = false;
                    }
                }

                // If no entry matched, the old name stays visible as CurrentText and the property
                // is flagged invalid; the value itself is not cleared.
                if (!haveValue)
                {
                    if (selectedTarget != null)
                    {
                        axisProperty.CurrentText = selectedTarget.Name;
                    }
                    axisProperty.IsValid = false;
                }
            }
        }

        /// <summary>
        /// Expects an ArrayPropItem of ListItemModel. Entries with a null Value become
        /// NC_AXIS_IN_GROUP_NONE. Entries that have a value get their DisplayName set to the
        /// value's enum text, so the display always matches the value.
        /// </summary>
        public static void SetDefaultNcTypeProperty(IPropItem property)
        {
            foreach (var item in (property as ArrayPropItem<ListItemModel>).LValue)
            {
                if (item.Value == null)
                {
                    item.Value = NC_AXIS_IN_GROUP_TYPE_ENUM.NC_AXIS_IN_GROUP_NONE;
                    item.DisplayName = NC_AXIS_IN_GROUP_TYPE_ENUM.NC_AXIS_IN_GROUP_NONE.ToString();
                }
                else if (item.Value.ToString() != item.DisplayName)
                {
                    // Only runs when the names differ, so entries that already match are not
                    // reassigned.
                    item.DisplayName = item.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Fills only entries with a null Value, using NC_TR_FUNC_ID_SET_POS. Unlike the NcType
        /// helper, it leaves the display names of existing entries as they are.
        /// </summary>
        public static void SetDefaultMcsToAcsFuncIDProperty(IPropItem property)
        {
            foreach (var item in (property as ArrayPropItem<ListItemModel>).LValue)
            {
                if (item.Value == null)
                {
                    item.Value = NC_TR_FUNC_ID_ENUM.NC_TR_FUNC_ID_SET_POS;
                    item.DisplayName = NC_TR_FUNC_ID_ENUM.NC_TR_FUNC_ID_SET_POS.ToString();
                }
            }
        }

        /// <summary>
        /// Offers every target that is neither a group nor an IO network drive. The value is then
        /// remapped onto the new entries by DisplayName, whether it is a single target or an array
        /// of items. Names with no matching target are kept as placeholder items with a null Value,
        /// so a selection is not lost when its axis is missing.
        /// </summary>
        public static void SetAxesArray(IList<ITargetModel> toolModelAxisTargets, IPropItem property, AxesManager axesManager)
        {
            // Read before the list is replaced; this holds when the value is a single target.
            ScriptTargetModel itemModel = property.GetValue() as ScriptTargetModel;

            property.ValuesList = new BetterObservableCollection<ListItemModel>();

            IEnumerable<ITargetModel> collection = null;

            collection = toolModelAxisTargets.Where(x => x.TargetType != TargetType.Group && x.TargetType != TargetType.DriveIOGMASNetwork);

            foreach (var model in collection)
            {
                ScriptTargetModel scriptModel = axesManager.GetScriptTarget(model);

                var tmpItem = new ListItemModel
                {
                    Value = scriptModel,
                    DisplayName = scriptModel.Name
                };
                property.ValuesList.Add(tmpItem);
            }

            ListItemModel[] arr = property.GetValue() as ListItemModel[];

            if (arr == null)
            {
                if (itemModel != null)
                {
                    // If the named target is not among the choices, a placeholder with that name
                    // and a null Value keeps it selected.
                    ListItemModel selectedItem = property.ValuesList.FirstOrDefault(x => x.DisplayName == itemModel.Name);

                    if (selectedItem == null)
                    {
                        selectedItem = new ListItemModel
                        {
                            Value = null,
                            DisplayName = itemModel.Name
                        };
                    }
                    property.SetValue(selectedItem);
                }

                return;
            }
            // The new array keeps the length and order of the old one. For example, old [A
            // checked, B unchecked] with only A available gives [list entry A checked, new item B
            // with null Value, unchecked].
            ListItemModel[] tmpArr = new ListItemModel[arr.Length];

            for (int i = 0; i < arr.Length; i++)
            {
                ListItemModel matchingItem = property.ValuesList.FirstOrDefault(x => x.DisplayName == arr[i].DisplayName);

                if (matchingItem != null)
                {
                    // The check state is written onto the list entry itself, so the list and the
                    // value array show the same checks.
                    matchingItem.IsChecked = arr[i].IsChecked;
                    tmpArr[i] = matchingItem;
                }
                else
                {
                    tmpArr[i] = new ListItemModel
                    {
                        Value = null,
                        DisplayName = arr[i].DisplayName,
                        IsChecked = arr[i].IsChecked
                    };
                }
            }

            property.SetValue(tmpArr);
        }

        /// <summary>
        /// Returns when there is no model or no parameter dictionary. Each ParameterPropItem gets a
        /// new list of the dictionary's parameters that pass its filter. Each parameter is mapped
        /// through ParametersManager, and the earlier selection is restored by ParameterNumber.
        /// </summary>
        public static void SetParameterProperties(GmasScriptModel scriptModel, Collection<IPropItem> propertyList)
        {
            if (scriptModel == null || scriptModel.ParametersDictionary == null)
            {
                return;
            }
            IEnumerable<IPropItem> paramPropList = propertyList.Where(x => x is ParameterPropItem);

            if (paramPropList.Count() > 0)
            {
                foreach (var property in paramPropList)
                {
                    ParameterPropItem paramProperty = property as ParameterPropItem;

                    paramProperty.ValuesList = new BetterObservableCollection<ListItemModel>();
                    object selected = property.GetValue();
                    foreach (ParameterBase param in scriptModel.ParametersDictionary.Values)
                    {
                        // Each dictionary entry is read as a MaestroParameter.
                        var parameter = param as MaestroParameter;
                        var accepted = true;
                        // For set operation you must filter out read only parameters
                        if (paramProperty.IsForSet && parameter.IsReadOnlyParameter)
                        {
                            accepted = false;
                        }
                        // set operation can't be: global or group
                        else if (paramProperty.IsGlobal)
                        {
                            // both was from filter at read from the file
                            accepted = parameter.IsGlobalParameter;
                        }
                        else if (paramProperty.IsForGroup)
                        {
                            accepted = parameter.IsVectorParameter || parameter.IsGlobalParameter;
                        }
                        else if (paramProperty.IsForAll)
                        {
                            accepted = true;
                        }
                        else
                        {
                            accepted = parameter.IsAxisParameter || parameter.IsGlobalParameter;
                        }


                        if (accepted)
                        {
                            bool isSelected = false;
                            // The list entry holds the script-side parameter model. Matching on
                            // ParameterNumber ties the earlier value to the newly mapped item.
                            var item = scriptModel.ParametersManager.GetParameter(parameter);

                            if (selected != null && selected is ScriptParameterModel && ((selected as ScriptParameterModel).ParameterNumber == item.ParameterNumber))
                            {
                                isSelected = true;
                            }

                            var tmpItem = new ListItemModel
                            {
                                Value = item,
                                DisplayName = parameter.ParameterName,
                                Desc = parameter.Description
                            };
                            paramProperty.ValuesList.Add(tmpItem);

                            if (isSelected)
                            {
                                // If no accepted parameter has the earlier number, nothing is
                                // selected here and the property keeps its old value.
                                paramProperty.SetValue(tmpItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes both unit kinds from the target's display units and never marks properties as in a
        /// loop.
        /// </summary>
        public static void SetUU_SupportedProperties(ScriptTargetModel scriptTargetModel, Collection<IPropItem> propertyList, bool fromHandler)
        {
            SetUU_SupportedProperties(scriptTargetModel.PositionDisplayUnits, scriptTargetModel.VelocityDisplayUnits, propertyList, fromHandler, false);
        }

        /// <summary>
        /// With fromHandler false, every unit-aware property is reset. It leaves the loop state and
        /// gets both its target and script unit plus a refreshed unit text. With fromHandler true,
        /// properties already marked IsInLoopOnAxes are skipped, and the others get only the target
        /// unit. setLoopOnAxesTrue marks each treated property, so a later handler call passes it
        /// over.
        /// </summary>
        public static void SetUU_SupportedProperties(PositionDisplayUnits positionDisplayUnits, VelocityDisplayUnits velocityDisplayUnits,
            Collection<IPropItem> propertyList, bool fromHandler, bool setLoopOnAxesTrue)
        {
            List<IPropItem> UU_PropList = propertyList.Where(x => x is IUUSupportedPropItem).ToList();
            foreach (var property in UU_PropList)
            {
                var prop = property as IUUSupportedPropItem;

                if (!fromHandler)
                {
                    prop.IsInLoopOnAxes = false;
                }

                if (!prop.IsInLoopOnAxes)
                {
                    Enum tmpScriptUnitType = null;

                    // Position uses the position units. Velocity, acceleration or deceleration,
                    // and jerk all use the velocity units enum. Other unit types keep their units
                    // unchanged.
                    switch (prop.DispalyUnitsType)
                    {
                        case DispalyUnitsType.Position:
                            prop.TargetUnitType = (int)positionDisplayUnits;

                            if (!fromHandler)
                            {
                                prop.ScriptUnitType = (int)positionDisplayUnits;
                                tmpScriptUnitType = positionDisplayUnits;
                            }
                            break;

                        case DispalyUnitsType.AbsoluteVelocity:
                        case DispalyUnitsType.AbsoluteAccelerationDeceleration:
                        case DispalyUnitsType.AbsoluteJerk:
                            prop.TargetUnitType = (int)velocityDisplayUnits;

                            if (!fromHandler)
                            {
                                prop.ScriptUnitType = (int)velocityDisplayUnits;
                                tmpScriptUnitType = velocityDisplayUnits;
                            }
                            break;
                    }
                    // tmpScriptUnitType is set only when fromHandler is false, so the unit text is
                    // rebuilt only in that case.
                    if (tmpScriptUnitType != null)
                    {
                        prop.SecondDescription = UU_Utils.GetUnitNameText(tmpScriptUnitType, prop.DispalyUnitsType,
                            prop.TextMask, prop.MaskFormat, false);
                    }

                    if (setLoopOnAxesTrue)
                    {
                        prop.IsInLoopOnAxes = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one LoopOnAxesCommand is found; an empty list gives false.
        /// </summary>
        public static bool HaveLoopOnAxesCommand(ObservableCollection<ScriptCommand> CommandList)
        {
            foreach (var command in CommandList)
            {
                if (command is LoopOnAxesCommand)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Order matters here. The command's property kinds are adjusted first, then every choice
        /// list is refilled, and then each property's change handler is run in list order. Handlers
        /// may insert or remove properties while that runs. Finally the "a#" entry is added when
        /// the script has a loop over axes.
        /// </summary>
        public static void ActivateCommand(GmasScriptManagerToolModel toolModel, ScriptCommand command)
        {
            command.RegisterPropertyList();

            // Runs before SetAxisProperties so that the SupportIO, AxisTargetType and
            // SupportNonGallerexDevice values it sets shape the axis lists built next. Properties
            // it adds or removes are in place before the handler loop starts.
            SupportOldFiles(command);

            // setSelectedValue is false, so each axis property reselects only its own earlier
            // target, never the tool's current selection.
            SetAxisProperties(toolModel.AxisTargets, toolModel.SelectedAxisTarget, command.PropertyList, false, toolModel.ScriptModel.AxesManager);
            SetParameterProperties(toolModel.ScriptModel, command.PropertyList);
            SetVariableProperty(toolModel.ScriptModel, command.PropertyList);

            if (command.ID == "WritePIVariableCommand")
            {
                UpdatePIVariblesProperties(command.PropertyList);
            }

            var nodeProp = from axisbproperty1 in command.PropertyList where axisbproperty1.Name.Contains("Node") select axisbproperty1;

            foreach (var axisProperty in nodeProp)
            {
                SetAxesArray(toolModel.AxisTargets, axisProperty, toolModel.ScriptModel.AxesManager);
            }

            IPropItem IsFromLoadScriptProperty = command.PropertyList.FirstOrDefault(x => x.Name == "IsFromLoadScriptProperty");
            if (IsFromLoadScriptProperty != null)
            {
                // Set before the handlers run so that any handler reading this property sees true.
                IsFromLoadScriptProperty.SetValue(true);
            }

            // The refresh result of each handler is passed into the next call, and the out
            // parameter replaces it.
            bool refresh = true;

            // i is the index of the next property to handle. It is shared with the
            // collection-change handler so that edits made by a handler keep the loop aligned.
            int i = 0;

            NotifyCollectionChangedEventHandler notifyCollectionChanged = null;
            notifyCollectionChanged = new NotifyCollectionChangedEventHandler(
                (object sender, NotifyCollectionChangedEventArgs e) =>
                {
                    // An insert before i shifts the unhandled properties right, so i moves up and
                    // the new property is handled at once. Inserts at or after i are reached by
                    // the loop. A removal before i moves i down so nothing is skipped. For
                    // example, with i=3, an insert at 1 makes i=4 and handles index 1; the loop
                    // then resumes with the item formerly at 3.
                    if (e.Action == NotifyCollectionChangedAction.Add)
                    {
                        // Add index is always increasing , so if index of prop that changed is lower from i( currnet index of property list) than insert new at some index.
                        if (e.NewStartingIndex < i)
                        {
                            i++;
                            ExecHandler(command, refresh, command.PropertyList[e.NewStartingIndex]);

                        }
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        if (e.OldStartingIndex < i)
                        {
                            i--;
                        }
                    }
                });

            // Subscribed only for the loop and removed right after, so later list edits no longer
            // move i.
            command.PropertyList.CollectionChanged += notifyCollectionChanged;

            // The count is read again on every pass because handlers can change the list length.
            while (i < command.PropertyList.Count)
            {
                var prop = command.PropertyList[i++];
                refresh = ExecHandler(command, refresh, prop);
            }
            command.PropertyList.CollectionChanged -= notifyCollectionChanged;

            if (HaveLoopOnAxesCommand(toolModel.ScriptModel.CommandList))
            {
                // Adds the "a#" loop entry to this command's first axis property.
                AddLoopOnAxesName(command.PropertyList);
            }
        }

        /// <summary>
        /// Returns the handler's refresh result, or the incoming value unchanged when the property
        /// has no handler. FromSetModel is raised only for the call.
        /// </summary>
        private static bool ExecHandler(ScriptCommand command, bool refresh, IPropItem prop)
        {
            if (prop.PropItemChangedHandler != null)
            {
                prop.FromSetModel = true;
                prop.PropItemChangedHandler.Execute(prop, command.PropertyList, out refresh);
                prop.FromSetModel = false;
            }
            return refresh;
        }

        /// <summary>
        /// Adjusts one command in place and hides its Name property. Each branch returns, so only
        /// the first kind that matches is handled. Labels tied to a jump get LabelName and lose
        /// RelatedName; other labels get RelatedName. Jumps take the resource name. Listed function
        /// blocks and commands get their axis support flags or NcType values set.
        /// </summary>
        private static void SupportOldFiles(ScriptCommand command)
        {
            IPropItem name = command.PropertyList.FirstOrDefault(x => x.Name == "Name");
            if (name != null)
            {
                name.IsPropertyVisible = false;
            }

            LabelCommand label = command as LabelCommand;
            if (label != null)
            {
                if (label.RelatedCommand is JumpCommand)
                {
                    if (!label.PropertyList.Any(x => x.Name == "LabelName"))
                    {
                        // Added only when absent, so repeated calls do not duplicate the property.
                        label.PropertyList.Add(new PropItem<string>
                        {
                            Category = Resources.GmasScriptManager_DefaultPropertyCategory,
                            DisplayName = Resources.GmasScriptManager_LabelNameProperty_DisplayName,
                            IsReadOnly = true,
                            Name = "LabelName",
                            Type = EPropertyType.Text,
                            Value = label.Name
                        });
                    }

                    IPropItem relatedNameProp = label.PropertyList.FirstOrDefault(x => x.Name == "RelatedName");
                    if (relatedNameProp != null)
                    {
                        // A label tied to a jump shows LabelName, so a RelatedName property is
                        // removed.
                        label.PropertyList.Remove(relatedNameProp);
                    }
                }
                else
                {
                    if (!label.PropertyList.Any(x => x.Name == "RelatedName"))
                    {
                        // The value joins the related command's name and counter with a space; a
                        // related command named N with counter 2 gives "N 2".
                        label.PropertyList.Add(new PropItem<string>
                        {
                            Category = Resources.GmasScriptManager_DefaultPropertyCategory,
                            DisplayName = String.Format(Resources.GmasScriptManager_RelatedNameProperty_DispalyName, label.RelatedCommand.Name),
                            IsReadOnly = true,
                            Name = "RelatedName",
                            Type = EPropertyType.Text,
                            Value = label.RelatedCommand.Name + " " + label.RelatedCommand.CommandCounter
                        });
                    }
                }
                return;
            }

            JumpCommand jump = command as JumpCommand;
            if (jump != null)
            {
                if (jump.Name != Resources.GmasScriptManager_JumpCommandName)
                {
                    // The properties are refreshed only when the name actually changes.
                    jump.Name = Resources.GmasScriptManager_JumpCommandName;

                    jump.RereshPropertiesByName();
                }
                return;
            }

            LoopOnAxesCommand loop = command as LoopOnAxesCommand;
            if (loop != null)
            {
                IPropItem numAxes = loop.PropertyList.FirstOrDefault(x => x.Name == "NumAxes");
                if (numAxes != null)
                {
                    // Makes NumAxes editable for loops over axes.
                    numAxes.IsReadOnly = false;
                }
                return;
            }

            FunctionBlockCommand fbc = command as FunctionBlockCommand;
            WaitParameterCommand WaitParam = command as WaitParameterCommand;
            // For wait-parameter commands and WritePIVariable blocks, the axis list also offers IO
            // drives.
            if (WaitParam != null || (fbc != null && fbc.MethodName == "WritePIVariable"))
            {
                AxisPropItem axisPropItem = command.PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;

                if (axisPropItem != null)
                {
                    axisPropItem.SupportIO = true;
                }
                return;
            }
            SendEoEMessageCommand sendEoEMessageCommand = command as SendEoEMessageCommand;
            // For these two, the command supports neither virtual nor non-Gallerex devices, and
            // the axis property's SupportNonGallerexDevice flag is cleared to match.
            if (sendEoEMessageCommand != null || (fbc != null && fbc.MethodName == "SendCmdViaSDO"))
            {
                command.SupportVirtual = false;
                command.SupportNonGallerexDevice = false;

                AxisPropItem axisPropItem = command.PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;

                if (axisPropItem != null)
                {
                    axisPropItem.SupportNonGallerexDevice = false;
                }
                return;
            }

            if (fbc!=null && fbc.MethodName == "SendSdoCmd")
            {
                // Virtual targets are excluded twice: through SupportVirtual and through
                // SingleNotVirtual on the axis list, which also admits IO drives.
                fbc.SupportVirtual = false;

                AxisPropItem axisPropItem = fbc.PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;

                if (axisPropItem != null)
                {
                    axisPropItem.SupportIO = true;
                    axisPropItem.AxisTargetType = AxisTargetTypes.SingleNotVirtual;
                }
                return;
            }

            if (fbc != null && fbc.MethodName == "SetParameter")
            {
                AxisPropItem axisPropItem = fbc.PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;

                if (axisPropItem != null)
                {
                    // SetParameter blocks may also address IO drives.
                    axisPropItem.SupportIO = true;
                }
                return;
            }

            if (fbc != null && (fbc.MethodName == "SetKinTransformExDeltaRobot" || fbc.MethodName == "SetKinTransformScara" || fbc.MethodName == "SetKinTransformThreeLink"))
            {
                // NcType1 to NcType3 must exist for these three blocks, while NcType4 is optional.
                // Each is set to the entry holding a fixed enum value; if no entry holds it, null
                // is passed to SetValue.
                IPropItem ncType1 = fbc.PropertyList.FirstOrDefault(prop => prop.Name == "NcType1");

                ncType1.SetValue(ncType1.ValuesList.FirstOrDefault(val => (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)val.Value == NC_AXIS_IN_GROUP_TYPE_ENUM_EX.NC_AXIS_IN_GROUP_INPUT_1));

                IPropItem ncType2 = fbc.PropertyList.FirstOrDefault(prop => prop.Name == "NcType2");

                ncType2.SetValue(ncType2.ValuesList.FirstOrDefault(val => (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)val.Value == NC_AXIS_IN_GROUP_TYPE_ENUM_EX.NC_AXIS_IN_GROUP_INPUT_DELTA_ROBOT_2));

                IPropItem ncType3 = fbc.PropertyList.FirstOrDefault(prop => prop.Name == "NcType3");

                ncType3.SetValue(ncType3.ValuesList.FirstOrDefault(val => (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)val.Value == NC_AXIS_IN_GROUP_TYPE_ENUM_EX.NC_AXIS_IN_GROUP_INPUT_DELTA_ROBOT_3));

                IPropItem ncType4 = fbc.PropertyList.FirstOrDefault(prop => prop.Name == "NcType4");

                if (ncType4 != null)
                {
                    ncType4.SetValue(ncType4.ValuesList.FirstOrDefault(val => (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)val.Value == NC_AXIS_IN_GROUP_TYPE_ENUM_EX.NC_AXIS_IN_GROUP_INPUT_DELTA_ROBOT_TIMING));
                }

                return;
            }
        }

        /// <summary>
        /// Only the first axis property gets the "a#" entry, which has no Value. It is added at
        /// most once.
        /// </summary>
        public static void AddLoopOnAxesName(Collection<IPropItem> propertyList)
        {
            var axisPropList = propertyList.Where(x => x is AxisPropItem).ToList();
            if (axisPropList != null && axisPropList.Count > 0)
            {
                foreach (var item in axisPropList[0].ValuesList)
                {
                    if (item.DisplayName == "a#")
                    {
                        return;
                    }
                }
                axisPropList[0].ValuesList.Add(new ListItemModel { DisplayName = "a#" });
            }
        }

        /// <summary>
        /// Removes "a#" from the first axis property. If it was the selected entry, the first
        /// remaining choice is selected instead; if no choice remains, the value is left as it is.
        /// </summary>
        public static void RemoveLoopOnAxes(Collection<IPropItem> propertyList)
        {
            var axisPropList = propertyList.Where(x => x is AxisPropItem).ToList();
            if (axisPropList != null && axisPropList.Count > 0 && axisPropList[0].ValuesList.Count > 0)
            {
                AxisPropItem axisPropItem = axisPropList[0] as AxisPropItem;
                foreach (var item in axisPropItem.ValuesList)
                {
                    if (item.DisplayName == "a#")
                    {
                        // Compares the current value with the entry before removing it, because
                        // after removal the match can no longer be made.
                        bool From_a_hash = (axisPropItem.Value == item);
                        axisPropItem.ValuesList.Remove(item);
                        if (From_a_hash && axisPropItem.ValuesList.Count > 0)
                        {
                            axisPropItem.SetValue(axisPropItem.ValuesList[0]);
                        }
                        // Returns right after the removal so the loop never continues over the
                        // list it just changed.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the saved script's command list for the listed motion function blocks. In each,
        /// any listed numeric property that is not yet unit-aware is replaced in place by a
        /// unit-aware copy. The unit settings come from the current repository template. Axis
        /// properties without a handler get one, which is run once at the end.
        /// </summary>
        public static void HandleUUSupportedPropItems(GmasScriptManagerToolModel toolModel, GmasScriptModel savedScript)
        {
            string[] functionBlockNames = {"MoveAbsolute","MoveAbsoluteRepetitive","HomeDS402","HomeDS402Ex",
                "MoveRelative","MoveRelativeRepetitive","MoveAdditive","MoveAdditiveRepetitive","MoveVelocity",
                "MoveLinearAbsolute","MoveLinearAdditive","MovePolynomAbsolute","MoveLinearRelative","MoveCircularAbsolute"};

            string[] propertyNames = {"Distance","Velocity","Acceleration","Deceleration","Jerk","Position","DistanceLimit",
                "DetectionVelocityLimit","VelocityHigh","VelocityLow"};

            foreach (ScriptCommand command in savedScript.CommandList)
            {
                if (command is FunctionBlockCommand && functionBlockNames.Contains((command as FunctionBlockCommand).MethodName))
                {
                    // An empty type makes GetCommandByName search the axis, independent and group
                    // repositories in that order.
                    ScriptCommand newCommand = GetCommandByName(toolModel, (command as FunctionBlockCommand).MethodName, string.Empty);

                    AxisPropItem axisPropItem = null;

                    for (int i = 0; i < command.PropertyList.Count; i++)
                    {
                        IPropItem item = command.PropertyList[i];
                        if (item != null)
                        {
                            if (propertyNames.Contains(item.Name))
                            {
                                // Properties that are already unit-aware are left alone, so a
                                // second pass changes nothing for them.
                                if (!(item is IUUSupportedPropItem))
                                {
                                    var templateItem = newCommand.PropertyList.FirstOrDefault(x => x.Name == item.Name) as IUUSupportedPropItem;
                                    if (templateItem != null)
                                    {
                                        IUUSupportedPropItem newItem;
                                        // The numeric type follows the template. A double template
                                        // reads the old value as a double property; anything else
                                        // reads it as a float property.
                                        if (templateItem is UUSupportedPropItem<double>)
                                        {
                                            newItem = new UUSupportedPropItem<double>();
                                            (newItem as UUSupportedPropItem<double>).Value = (item as PropItem<double>).Value;
                                        }
                                        else
                                        {
                                            newItem = new UUSupportedPropItem<float>();
                                            (newItem as UUSupportedPropItem<float>).Value = (item as PropItem<float>).Value;
                                        }
                                        newItem.AllowExponent = item.AllowExponent;
                                        newItem.AllowSetErrorText = item.AllowSetErrorText;
                                        newItem.AllowSetErrorValue = item.AllowSetErrorValue;
                                        newItem.CurrentText = item.CurrentText;
                                        newItem.ExponentZeroNumber = item.ExponentZeroNumber;
                                        newItem.FixRangeErrorToRangeLimits = item.FixRangeErrorToRangeLimits;
                                        newItem.FractionalDigits = item.FractionalDigits;
                                        newItem.IsSecondDescOnRight = item.IsSecondDescOnRight;
                                        newItem.MaxValue = item.MaxValue;
                                        newItem.MinValue = item.MinValue;
                                        newItem.SliderFactor = item.SliderFactor;
                                        newItem.UpDownFactor = item.UpDownFactor;
                                        newItem.ValidateRange = item.ValidateRange;

                                        newItem.Category = item.Category;
                                        newItem.CategoryID = item.CategoryID;
                                        newItem.Description = item.Description;
                                        newItem.DisplayName = item.DisplayName;
                                        newItem.ErrorMessage = item.ErrorMessage;
                                        newItem.FromHandler = item.FromHandler;
                                        newItem.FromSetModel = item.FromSetModel;
                                        newItem.IsDescriptionVisible = item.IsDescriptionVisible;
                                        newItem.IsPropertyVisible = item.IsPropertyVisible;
                                        newItem.IsReadOnly = item.IsReadOnly;
                                        newItem.IsValid = item.IsValid;
                                        newItem.Name = item.Name;
                                        newItem.PropItemChangedHandler = item.PropItemChangedHandler;
                                        newItem.SearchTextInComboBox = item.SearchTextInComboBox;
                                        newItem.SecondDescription = item.SecondDescription;
                                        newItem.Type = item.Type;
                                        newItem.UndoRedoMode = item.UndoRedoMode;
                                        newItem.ValueConverter = item.ValueConverter;
                                        newItem.ValuesList = item.ValuesList;
                                        // The last four settings come from the template;
                                        // everything above is taken from the old property.
                                        newItem.ScriptUnitType = templateItem.ScriptUnitType;
                                        newItem.DispalyUnitsType = templateItem.DispalyUnitsType;
                                        newItem.TextMask = templateItem.TextMask;
                                        newItem.MaskFormat = templateItem.MaskFormat;

                                        // Replacing at the same index keeps the property's
                                        // position and the count, so the loop index stays valid.
                                        command.PropertyList.RemoveAt(i);
                                        command.PropertyList.Insert(i, newItem);
                                    }
                                }
                            }
                            else if (item is AxisPropItem)
                            {
                                if (item.PropItemChangedHandler == null)
                                {
                                    item.PropItemChangedHandler = new AxisDepenentPropertyChangedHandler();
                                    // If several axis properties lacked a handler, only the last
                                    // one is kept for the call below.
                                    axisPropItem = item as AxisPropItem;
                                }
                            }
                        }
                    }
                    // Runs after every replacement, so the handler sees the unit-aware properties.
                    if (axisPropItem != null)
                    {
                        bool refresh;
                        axisPropItem.PropItemChangedHandler.Execute(axisPropItem, command.PropertyList, out refresh);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the WritePIVariable axis-name handler on the first axis property, so the properties
        /// that depend on it match the chosen axis. The refresh result is not used.
        /// </summary>
        public static void UpdatePIVariblesProperties(Collection<IPropItem> propertyList)
        {
            IPropItem AxisProp = propertyList.FirstOrDefault(x => x is AxisPropItem);

            if (AxisProp != null)
            {
                bool refresh;
                WritePIVariableAxisNamePropertyCahngedHandler handler = new WritePIVariableAxisNamePropertyCahngedHandler();

                handler.Execute(AxisProp, propertyList, out refresh);
            }
        }

        /// <summary>
        /// Searches depth-first in list order, descending into categories in place. The first
        /// function block with the method name wins, or null is returned.
        /// </summary>
        public static ScriptCommand GetCommandByMethodName(List<IScriptCommandItem> items, string methodName)
        {
            foreach (var item in items)
            {
                if (item is FunctionBlockCommand)
                {
                    if ((item as FunctionBlockCommand).MethodName == methodName)
                    {
                        return item as ScriptCommand;
                    }
                }
                else if (item is ScriptCommandCategory)
                {
                    var itemCategory = item as ScriptCommandCategory;

                    // Recurses into the category's items; a match found there ends the search.
                    var tmpItem = GetCommandByMethodName(itemCategory.Items as List<IScriptCommandItem>, methodName);
                    if (tmpItem != null)
                    {
                        return tmpItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// "SingleAxis" searches only the axis repository. "MultipleAxis" searches the group
        /// repository, including nested categories. Any other type searches the axis, independent
        /// and group repositories in turn, looking only at each category's direct items. Returns
        /// null when nothing matches.
        /// </summary>
        public static ScriptCommand GetCommandByName(GmasScriptManagerToolModel model, string name, string type)
        {
            ScriptCommand resultCommand = null;

            if (type == "SingleAxis")
            {
                foreach (var category in model.AxisCommandRepository.Categories)
                {
                    // Once a command is found, later categories are passed over, so the first
                    // category with a match wins.
                    if (resultCommand == null)
                    {
                        resultCommand = category.Items.FirstOrDefault(c => c is FunctionBlockCommand && (c as FunctionBlockCommand).MethodName == name) as ScriptCommand;
                    }
                }
            }
            else if (type == "MultipleAxis")
            {
                resultCommand = GetCommandByMethodName(model.GroupCommandRepository.Categories.ToList<IScriptCommandItem>(), name);
            }
            else
            {
                foreach (var category in model.AxisCommandRepository.Categories)
                {
                    if (resultCommand == null)
                    {
                        resultCommand = category.Items.FirstOrDefault(c => c is FunctionBlockCommand && (c as FunctionBlockCommand).MethodName == name) as ScriptCommand;
                    }
                }
                if (resultCommand == null)
                {
                    foreach (var category in model.IndependentCommandRepository.Categories)
                    {
                        if (resultCommand == null)
                        {
                            resultCommand = category.Items.FirstOrDefault(c => c is FunctionBlockCommand && (c as FunctionBlockCommand).MethodName == name) as ScriptCommand;
                        }
                    }
                }

                if (resultCommand == null)
                {
                    foreach (var category in model.GroupCommandRepository.Categories)
                    {
                        if (resultCommand == null)
                        {
                            resultCommand = category.Items.FirstOrDefault(c => c is FunctionBlockCommand && (c as FunctionBlockCommand).MethodName == name) as ScriptCommand;
                        }
                    }
                }
            }

            return resultCommand;
        }

        public static bool IsMotionCommand(ScriptCommand scriptCommand)
        {
            // Lists the command IDs treated as motion commands.
            string[] allowedTypes = new string[] { "MoveRelativeCommand",
                "MoveRelativeRepCommand","MoveAbsoluteCommand","MoveAbsoluteRepCommand" ,
                "MoveAdditiveCommand", "MoveAdditiveRepetitiveCommand", "MoveTableCommand",
                "MoveTorqueCommand","MoveVelocityCommand","HomingDS402Command","HomeDS402ExCommand",
                "MoveLinearAbsoluteCommand", "MoveLinearAdditiveCommand", "MoveLinearRelativeCommand",
                "MoveCircularAbsoluteCommand","MovePolynomAbsoluteCommand","MovePathCommand"};

           // Compares IDs exactly and case-sensitively.
           return allowedTypes.Contains(scriptCommand.ID);
        }
    }
}
