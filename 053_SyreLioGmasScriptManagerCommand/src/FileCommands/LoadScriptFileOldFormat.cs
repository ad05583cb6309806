/*
 * Rebuilds a script saved in an older XML layout as a GmasScriptModel. LoadOldFormatScriptFile
 * loads the XML and fills the script variables. It then calls one reader per step kind. Each
 * reader takes the root's direct children of its element name, fills a command template from the
 * tool model's command repository or the command factory, builds the command through
 * ScriptCommandFactory.CreateScriptCommand, and stores it in a shared dictionary keyed by the
 * step's "line" attribute. Jump, loop and condition steps also store their paired label command at
 * the line of the Label element they reference. The commands are then added in line order, and the
 * warnings gathered in the errorMessages builder, which is also handed to a LoadPropItemsUtils
 * helper, are shown together in one panel.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasScriptManager.Model;
using SyreLio.Tools.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.Communication.GMAS.GMASScriptManager;
using System.Text.RegularExpressions;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.DynamicDialog;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    /// <summary>
    /// Keeps per-load state in instance fields; the public method creates the helper and then runs
    /// every private reader, so the readers depend on being called from it.
    /// </summary>
    public class LoadScriptFileOldFormat
    {
        
        /// <summary>
        /// Created anew by each LoadOldFormatScriptFile call and used by the readers to write text
        /// values into property items; it is null until that call has run.
        /// </summary>
        private LoadPropItemsUtils _loadPropItemsUtils;

        /// <summary>
        /// Does no work; the helper is made at the start of each load instead.
        /// </summary>
        public LoadScriptFileOldFormat()
        {
        }

        #region private fields
        /// <summary>
        /// Collects warnings for the whole load and is handed to the helper as well. Nothing in
        /// this class clears it, so a second load on the same instance starts with the text left by
        /// the first one and shows it again.
        /// </summary>
        private StringBuilder errorMessages = new StringBuilder();
        /// <summary>
        /// Given to the helper as its Axes; this class only creates it and keeps it for the life of
        /// the instance.
        /// </summary>
        private Dictionary<string, MMCAxis> _axes = new Dictionary<string, MMCAxis>();
        #endregion

        #region public methods

        /// <summary>
        /// Loads a script file of the older layout: every step under the file's root element
        /// becomes a command, and the commands are put in the order of their "line" attributes.
        /// The warnings gathered on the way are shown once at the end. When no step could be read,
        /// the script is reported empty together with loadErrorMessage, the reason the file could
        /// not be read in the current layout.
        /// </summary>
        public GmasScriptModel LoadOldFormatScriptFile(string path, GmasScriptManagerToolModel model, string loadErrorMessage)
        {
            // Builds a fresh helper for this load and gives it this instance's warning builder and
            // axis dictionary, so the readers below can use it.
            _loadPropItemsUtils = new LoadPropItemsUtils() { ErrorMessages = errorMessages, Axes = _axes };

            // XElement.Load reads the entire file at once; a missing file or malformed XML throws
            // here, before any command is built, and nothing in this class catches it.
            XElement elem = XElement.Load(path);
            var loadedGmasSciptModel = new GmasScriptModel();
            // Keys are the steps' "line" attributes converted to int, so they are never null
            // despite the nullable type. Dictionary.Add throws ArgumentException when two stored
            // items share a line, which ends the whole load.
            var loadOldCommands = new Dictionary<int?, IScriptCommandItem>();

            // The order of these calls does not decide the order of the commands, because the sort
            // by key below does that; but an exception in one reader stops every reader after it.
            SetScriptVariable(elem, loadedGmasSciptModel, model);
            SetSetParameterCommands(elem, loadOldCommands, loadedGmasSciptModel, model);
            SetJumpCommands(elem, loadOldCommands, loadedGmasSciptModel, model);
            SetWaitTimeCommands(elem, loadOldCommands, loadedGmasSciptModel, model);
            SetWaitStateCommands(elem, loadOldCommands, loadedGmasSciptModel, model);
            SetWaitOpModeCommands(elem, loadOldCommands, loadedGmasSciptModel, model);
            SetLoopCommands(elem, loadOldCommands, loadedGmasSciptModel, model);
            SetConditionCommands(elem, loadOldCommands, loadedGmasSciptModel, model);
            SetWaitParmsCondition(elem, loadOldCommands, loadedGmasSciptModel, model);

            // A count of zero means no reader stored anything, which also covers a file whose
            // steps are all unknown kinds or are all jumps, loops or conditions without a matching
            // Label. Both messages are appended, so the panel below always appears in this case
            // and the returned model has no commands.
            if (loadOldCommands.Count == 0)
            {
                errorMessages.AppendLine(SyreLio.GmasScriptManager.Model.Properties.Resources.ScriptFileOldMessageScriptIsEmpty);
                errorMessages.AppendLine(loadErrorMessage);
            }

            // Sorting by key restores the file's step order; for example keys 7, 2 and 5 give the
            // commands stored at 2, then 5, then 7. Gaps between line numbers simply disappear.
            foreach (var command in loadOldCommands.OrderBy(c => c.Key))
            {
                // The as cast gives null for any stored item that is not a ScriptCommand, and that
                // null is added as it is.
                loadedGmasSciptModel.CommandList.Add(command.Value as ScriptCommand);
            }

            // All gathered warnings appear together in one panel rather than one per step, and the
            // call is made before the model is returned.
            if (errorMessages.Length > 0)
            {
                MessagePanel.ShowWarningMessagePanel(SyreLio.GmasScriptManager.Model.Properties.Resources.ScriptFileOldMessageTitle, errorMessages.ToString());
            }

            // The model holds the variables read first and the commands in line order.
            return loadedGmasSciptModel;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Formats the axis-null resource text with the given command name and follows it with an
        /// empty line, the same two-line pattern the operation-mode warning uses, so entries in the
        /// panel are separated by a blank line.
        /// </summary>
        private void errorMessagesAxiNull(String commandName)
        {
            errorMessages.AppendLine(String.Format(SyreLio.GmasScriptManager.Model.Properties.Resources.ScriptFileOldMessageAxisNull, commandName));
            errorMessages.AppendLine();
        }
     

        /// <summary>
        /// Reads every ScriptVariable element found at any depth below the root's direct
        /// "Variables" children and adds each one to the script context in document order.
        /// </summary>
        private void SetScriptVariable(XElement elem, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {
            // Name and Type must both be present inside each ScriptVariable: FirstOrDefault
            // returns null for a missing child, and reading Value on it throws
            // NullReferenceException.
            var LoadVariables = from s in elem.Elements()
                                where s.Name == "Variables"
                                from j in s.Descendants("ScriptVariable")
                                select new
                                {
                                    Name = j.Descendants("Name").FirstOrDefault().Value,
                                    Type = j.Descendants("Type").FirstOrDefault().Value
                                };

            foreach (var variable in LoadVariables)
            {
                // No duplicate check is made; each ScriptVariable element adds one entry, even
                // when the same name appears twice.
                loadedGmasSciptModel.ScriptContext.Add(new ScriptVariable() { VariableType = GetTypeByName(variable.Type), VariableName = variable.Name });
            }


        }
        /// <summary>
        /// Turns the stored type text into a VariableType. Enum.TryParse here is case-sensitive and
        /// accepts member names or numeric text. When parsing fails it sets the enum's zero value,
        /// so an unknown type name still loads instead of raising an error.
        /// </summary>
        private VariableType GetTypeByName(String typeName)
        {
            VariableType type = new VariableType();

            Enum.TryParse(typeName, out type);

            return type;
        }

        /// <summary>
        /// Builds Set Parameter and Set Global Parameter commands. The element name selects the
        /// command template. Name, type, permission, enable, value type and value are written on
        /// that template before the command is created against the step's axis. The array index and
        /// the parameter number are then written on the created command, where the parameter-number
        /// item is chosen between its single-axis and group forms.
        /// </summary>
        private void SetSetParameterCommands(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {

            // Deferred query, run when the foreach enumerates it. Every listed child must exist or
            // reading Value throws. Descendants searches at any depth, so the first match in
            // document order is taken.
            var LoadSetParameter =
                from s in elem.Elements()
                where s.Name == "SetParameter" || s.Name == "SetGlobalParameter"
                select new
                {
                    Name = s.Name.LocalName,
                    Line = s.Attribute("line").Value,
                    ParameterNumber = s.Descendants("ParameterNumber").FirstOrDefault().Value,
                    ParameterName = s.Descendants("ParameterName").FirstOrDefault().Value,
                    ParameterType = s.Descendants("ParameterType").FirstOrDefault().Value,
                    ParameterArrIndex = s.Descendants("ParameterArrIndex").FirstOrDefault().Value,
                    Permission = s.Descendants("Permission").FirstOrDefault().Value,
                    ucEnable = s.Descendants("ucEnable").FirstOrDefault().Value,
                    ValueType = s.Descendants("ValueType").FirstOrDefault().Value,
                    Value = s.Descendants("Value").FirstOrDefault().Value,
                    ConnectionInfo = from c in s.Descendants("ConnectionInfo")
                                     select new
                                     {
                                         // ConnectionInfo is itself a deferred query and runs
                                         // again each time Count, FirstOrDefault or ToList is
                                         // called on it below.
                                         AxisName = c.Descendants("AxisName").FirstOrDefault().Value,
                                         AxisType = c.Descendants("AxisType").FirstOrDefault().Value
                                     }
                };



            ScriptCommand scriptCommand = null;
            ScriptCommand LoadCommand = null;
            int? key = -1;

            foreach (var setParameter in LoadSetParameter)
            {
                // The element's local name, "SetParameter" or "SetGlobalParameter", is mapped to a
                // command name, and the factory returns the template that the next writes fill.
                scriptCommand = ScriptCommandFactory.GetCommandByName(model, CommandNamesHelper.GetInstance().GetNameFromCommandNames(setParameter.Name), string.Empty);


                // Each template item is written only when the command has an item of that name; a
                // missing item is skipped without a warning.
                var propItemParameterName = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterName");

                if (propItemParameterName != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemParameterName, setParameter.ParameterName.ToString(), "", null, null, setParameter.Name, "");
                }

                var propItemParameterType = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterType");

                if (propItemParameterType != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemParameterType, setParameter.ParameterType.ToString(), "", null, null, setParameter.Name, "");
                }

                var propItemPermission = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Permission");

                if (propItemPermission != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemPermission, setParameter.Permission.ToString(), "", null, null, setParameter.Name, "");
                }

                var propItemEnable = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Enable");

                if (propItemEnable != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemEnable, setParameter.ucEnable.ToString(), "", null, null, setParameter.Name, "");
                }

                var propItemValueType = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "ValueType");

                if (propItemValueType != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemValueType, setParameter.ValueType.ToString(), "", null, null, setParameter.Name, "");
                }

                var propItemValue = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Value");

                if (propItemValue != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemValue, setParameter.Value.ToString(), "", null, null, setParameter.Name, "");
                }

                // With connection info, only the first entry decides the axis. Without it, the
                // command is tied to the tool model's first axis target, which must exist or the
                // index throws.
                if (setParameter.ConnectionInfo.Count() > 0)
                {
                    var axisName = setParameter.ConnectionInfo.FirstOrDefault().AxisName;
                    var axisType = setParameter.ConnectionInfo.FirstOrDefault().AxisType;


                    // The lookup is an exact, case-sensitive string comparison of names. When it
                    // succeeds, the real target is passed and the placeholder stays null.
                    var axisTarget = model.AxisTargets.FirstOrDefault(a => a.Name == axisName);
                    ScriptTargetModel target = null;

                    if (axisTarget == null)
                    {
                        // The axis is not in the tool model, so a placeholder target carries the
                        // saved name, ID -1, and IsGroup true only for the exact text
                        // "MultipleAxis". For example, an absent "X2" with AxisType "SingleAxis"
                        // gives Name "X2", ID -1 and IsGroup false, while the found-target
                        // argument is null.
                        target = new ScriptTargetModel() { Name = axisName, ID = -1, IsGroup = axisType == "MultipleAxis" ? true : false };

                    }

                    LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, axisTarget, model.SelectedGmasTarget, target);

                }
                else
                {
                    LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, model.AxisTargets[0], model.SelectedGmasTarget, null);

                }



                // The array index is written on the created command, not on the template, so it is
                // looked up in LoadCommand's own list.
                var propItemParameterArrIndex = LoadCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterArrIndex");
                if (propItemParameterArrIndex != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemParameterArrIndex, setParameter.ParameterArrIndex.ToString(), "", null, null, setParameter.Name, "");

                }
                var propItemParameterNumber = LoadCommand.PropertyList.FirstOrDefault();

                // No connection info, or the exact text "SingleAxis", selects the ParameterNumber
                // item that is an AxisDependentPropItem<ListItemModel> with IsForGroup false. Any
                // other AxisType, including a misspelled one, selects the group item. When neither
                // exists, the write below is skipped.
                if (setParameter.ConnectionInfo.FirstOrDefault() == null || setParameter.ConnectionInfo.FirstOrDefault().AxisType == "SingleAxis")
                {
                    propItemParameterNumber = LoadCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterNumber" && (p is AxisDependentPropItem<ListItemModel>) && !(p as AxisDependentPropItem<ListItemModel>).IsForGroup);
                }
                else
                {
                    propItemParameterNumber = LoadCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterNumber" && (p is AxisDependentPropItem<ListItemModel>) && (p as AxisDependentPropItem<ListItemModel>).IsForGroup);
                }


                if (propItemParameterNumber != null)
                {
                    // For the global variant, the saved ParameterName is written as the value and
                    // no second text is passed. The per-axis variant writes the number as the
                    // value and passes the name as the second text.
                    if (setParameter.Name == "SetGlobalParameter")
                    {
                        _loadPropItemsUtils.SetPropItem(propItemParameterNumber, setParameter.ParameterName.ToString(), "", null, null, setParameter.Name, "");
                    }
                    else
                    {
                        _loadPropItemsUtils.SetPropItem(propItemParameterNumber, setParameter.ParameterNumber.ToString(), setParameter.ParameterName.ToString(), null, null, setParameter.Name, "");
                    }


                }
                // Convert.ToInt32 throws FormatException for non-numeric text and
                // OverflowException for numbers outside the int range; in either case the load
                // stops.
                key = Convert.ToInt32(setParameter.Line.ToString());
                loadOldCommands.Add(key, LoadCommand);


            }
        }

        /// <summary>
        /// Builds Jump commands. The template is item 1 of the repository's first category. Its
        /// name and label are written directly with SetValue rather than through the helper, and
        /// the command is created on the first axis target. A jump is stored only when a Label
        /// element's Name equals its LabelKey. The jump then goes at its own line and its paired
        /// label command at the Label's line.
        /// </summary>
        private void SetJumpCommands(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {
            #region declaring
            var JumpList = from s in elem.Elements()
                           where s.Name == "Jump"
                           select new
                           {
                               Line = s.Attribute("line").Value,
                               Name = s.Descendants("Name").FirstOrDefault().Value,
                               Enable = s.Descendants("Enable").FirstOrDefault().Value,
                               LabelKey = s.Descendants("LabelKey").FirstOrDefault().Value
                           };

            // Deferred: every FirstOrDefault call below scans the root's children again. If two
            // Label elements share a name, the first one in document order wins.
            var labelList = from s in elem.Elements()
                            where s.Name == "Label"
                            select new
                            {
                                Line = s.Attribute("line").Value,
                                Name = s.Descendants("Name").FirstOrDefault().Value
                            };

            ScriptCommand scriptCommand;
            ScriptCommand LoadCommand;
            #endregion
            IPropItem propItemCommad;

            foreach (var item in JumpList)
            {
                // Every iteration gets the same repository object, so values written on it stay
                // until they are overwritten, and a skipped item keeps whatever value it held
                // before.
                scriptCommand = (model.AxisCommandRepository.Categories[0].Items[1] as ScriptCommand);

                // Parsed before the label check, so a bad line attribute throws even for a jump
                // that would then be skipped.
                int? keyLine = Convert.ToInt32(item.Line.ToString());




                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Name");

                if (propItemCommad != null)
                {
                    propItemCommad.SetValue(item.Name.ToString());
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Label");

                if (propItemCommad != null)
                {
                    propItemCommad.SetValue(item.LabelKey.ToString());

                }


                LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, model.AxisTargets[0], model.SelectedGmasTarget, null);


                // Matches the Label by exact Name against this jump's LabelKey; without a match
                // the created command is left out without a warning.
                var commandLabelkey = labelList.FirstOrDefault(l => l.Name == item.LabelKey);


                if(commandLabelkey != null)
                {
                    // As returns null when the created command is not a JunctionCommand, and
                    // reading LabelCommand on that null throws NullReferenceException.
                    var labelCommand = (LoadCommand as JunctionCommand).LabelCommand;

                    int commandCounter;
                    // CommandCounter is the first run of digits in the step name: "Jump12" gives
                    // 12 and "J3x45" gives 3. A name with no digits gives an empty match that
                    // fails TryParse, so 1 is used, and the same happens with a digit run too
                    // large for an int.
                    if (!int.TryParse(Regex.Match(item.Name, @"\d+").Value, out commandCounter))
                        commandCounter = 1;

                    (LoadCommand as JunctionCommand).CommandCounter = commandCounter;

                    // The jump is added before its label. If the label's line is already taken,
                    // the second Add throws with the jump already stored.
                    loadOldCommands.Add(keyLine, LoadCommand);


                    keyLine = Convert.ToInt32(commandLabelkey.Line.ToString());

                    loadOldCommands.Add(keyLine, labelCommand);

                }


            }



        }




        /// <summary>
        /// Builds Wait Time commands from item 3 of the wait category, which is item 4 of the first
        /// category. Only the name and the WaitTime item are written on the template, and each
        /// command is created on the first axis target and stored at its line.
        /// </summary>
        private void SetWaitTimeCommands(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {
            #region declaring
            var WaitTime = from s in elem.Elements()
                           where s.Name == "Wait_Time"
                           select new
                           {
                               Line = s.Attribute("line").Value,
                               Name = s.Descendants("Name").FirstOrDefault().Value,
                               TimeWait = s.Descendants("TimeWait").FirstOrDefault().Value,
                               Enable = s.Descendants("Enable").FirstOrDefault().Value
                           };
            ScriptCommand scriptCommand = null;
            ScriptCommand LoadCommand = null;
            int? key = -1;
            #endregion

            foreach (var w in WaitTime)
            {


                // The nested casts expect item 4 to be a ScriptCommandCategory and its item 3 a
                // ScriptCommand; otherwise as yields null and the next line throws.
                scriptCommand = (((model.AxisCommandRepository.Categories[0].Items[4]) as ScriptCommandCategory).Items[3] as ScriptCommand);

                var propItemName = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Name");

                if (propItemName != null)
                {
                    propItemName.SetValue(w.Name.ToString());
                }

                var propItemTimeout = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "WaitTime");

                if (propItemTimeout != null)
                {
                    // The saved TimeWait text goes into the item named WaitTime, and the step name
                    // is passed along with it.
                    _loadPropItemsUtils.SetPropItem(propItemTimeout, w.TimeWait.ToString(), "", null, null, w.Name, "");
                }


                LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, model.AxisTargets[0], model.SelectedGmasTarget, null);




                // Same key rule as the other readers; a line already used by any step stored
                // earlier makes Add throw.
                key = Convert.ToInt32(w.Line.ToString());
                loadOldCommands.Add(key, LoadCommand);


            }
        }


        /// <summary>
        /// Builds Wait State commands from item 2 of the wait category. Timeout, logic, the
        /// optional infinite flag and enable are written on the template. The PLC state goes to the
        /// single or multiple item according to the axis type, which is also handed to the helper.
        /// The command is then created against the named axis or a placeholder.
        /// </summary>
        private void SetWaitStateCommands(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {

            #region declaring
            var WaitStateList = from s in elem.Elements()
                                where s.Name == "Wait_State"
                                select new
                                {
                                    // Infinit keeps the element itself, not its Value, so a step
                                    // without it still loads and the infinite write is skipped.
                                    // Every other field is required, and so is at least one
                                    // ConnectionInfo.
                                    Line = s.Attribute("line").Value,
                                    Name = s.Descendants("Name").FirstOrDefault().Value,
                                    TimeWait = s.Descendants("TimeWait").FirstOrDefault().Value,
                                    Logic = s.Descendants("Logic").FirstOrDefault().Value,
                                    Infinit = s.Descendants("Infinit").FirstOrDefault(),
                                    Enable = s.Descendants("Enable").FirstOrDefault().Value,

                                    PlcState = s.Descendants("PlcState").FirstOrDefault().Value,

                                    ConnectionInfo = from c in s.Descendants("ConnectionInfo")
                                                     select new
                                                     {
                                                         AxisName = c.Descendants("AxisName").FirstOrDefault().Value,
                                                         AxisType = c.Descendants("AxisType").FirstOrDefault().Value
                                                     }
                                };


            ScriptCommand scriptCommand = null;
            ScriptCommand LoadCommand = null;
            int? key = -1;

            #endregion

            foreach (var w in WaitStateList)
            {
                // Same shared-template behaviour as the other readers: an item that is not written
                // keeps the value left by the previous step.
                scriptCommand = (((model.AxisCommandRepository.Categories[0].Items[4]) as ScriptCommandCategory).Items[2] as ScriptCommand);

                var propItemName = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Name");

                if (propItemName != null)
                {
                    propItemName.SetValue(w.Name.ToString());
                }

                var propItemTimeout = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Timeout");

                if (propItemTimeout != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemTimeout, w.TimeWait.ToString(), "", null, null, w.Name, "");
                }

                var propItemLogic = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Logic");

                if (propItemLogic != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemLogic, w.Logic.ToString(), "", null, null, w.Name, "");
                }

                var propItemInfinit = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Infinite");

                // With no Infinit element the Infinite item is left as it is on the template.
                if (propItemInfinit != null && w.Infinit != null)
                {

                    _loadPropItemsUtils.SetPropItem(propItemInfinit, w.Infinit.Value.ToString(), "", null, null, w.Name, "");

                }

                var propItemEnable = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Enable");

                if (propItemEnable != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemEnable, w.Enable.ToString(), "", null, null, w.Name, "");
                }

                // Only the first ConnectionInfo is used. With none, FirstOrDefault returns null
                // and reading AxisType throws.
                var axisType = w.ConnectionInfo.FirstOrDefault().AxisType;

                // The exact text "SingleAxis" chooses the single PLC-state item, and any other
                // value chooses the multiple one. In both cases the axis type is passed as the
                // last argument of SetPropItem.
                if (w.ConnectionInfo.FirstOrDefault().AxisType == "SingleAxis")
                {
                    var propItemPwm = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "WaitedPLCStateSingle");

                    if (propItemPwm != null)
                    {
                        _loadPropItemsUtils.SetPropItem(propItemPwm, w.PlcState.ToString(), "", null, null, w.Name, axisType);
                    }
                }
                else
                {
                    var propItemPwm = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "WaitedPLCStateMultiple");

                    if (propItemPwm != null)
                    {
                        _loadPropItemsUtils.SetPropItem(propItemPwm, w.PlcState.ToString(), "", null, null, w.Name, axisType);
                    }
                }


                // ToList runs the ConnectionInfo query again and takes the same first entry that
                // decided the axis type above.
                var axisName = w.ConnectionInfo.ToList()[0].AxisName;

                var axisTarget = model.AxisTargets.FirstOrDefault(a => a.Name == axisName);
                ScriptTargetModel target = null;

                // An axis name missing from the tool model gets a placeholder target with ID -1, a
                // group only for "MultipleAxis".
                if (axisTarget == null)
                {
                    target = new ScriptTargetModel() { Name = axisName, ID = -1, IsGroup = axisType == "MultipleAxis" ? true : false };

                }

                // Either the found target with a null placeholder or a null target with the
                // placeholder is passed, never both.
                LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, axisTarget, model.SelectedGmasTarget, target);




                key = Convert.ToInt32(w.Line.ToString());
                loadOldCommands.Add(key, LoadCommand);


            }
        }


        /// <summary>
        /// Builds Wait Operational Mode commands from item 0 of the wait category. Name, timeout,
        /// logic, the optional infinite flag, enable and the waited mode are written on the
        /// template, and the command is created against the step's axis or a placeholder.
        /// </summary>
        private void SetWaitOpModeCommands(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {
            var WaitOpMode = from s in elem.Elements()
                             where s.Name == "Wait_OpMode"
                             select new
                             {
                                 // As in Wait State, Infinit may be absent, while the other fields
                                 // and at least one ConnectionInfo are required.
                                 Line = s.Attribute("line").Value,
                                 Name = s.Descendants("Name").FirstOrDefault().Value,
                                 TimeWait = s.Descendants("TimeWait").FirstOrDefault().Value,
                                 Logic = s.Descendants("Logic").FirstOrDefault().Value,
                                 Infinit = s.Descendants("Infinit").FirstOrDefault(),
                                 Enable = s.Descendants("Enable").FirstOrDefault().Value,

                                 OperationalMode = s.Descendants("OperationalMode").FirstOrDefault().Value,

                                 ConnectionInfo = from c in s.Descendants("ConnectionInfo")
                                                  select new
                                                  {
                                                      AxisName = c.Descendants("AxisName").FirstOrDefault().Value,
                                                      AxisType = c.Descendants("AxisType").FirstOrDefault().Value
                                                  }
                             };

            ScriptCommand scriptCommand = null;
            ScriptCommand LoadCommand = null;
            int? key = -1;
            foreach (var w in WaitOpMode)
            {
                scriptCommand = (((model.AxisCommandRepository.Categories[0].Items[4]) as ScriptCommandCategory).Items[0] as ScriptCommand);

                // A group axis type only adds a warning naming the step, followed by a blank line;
                // the step is still built and stored like any other.
                if (w.ConnectionInfo.FirstOrDefault().AxisType == "MultipleAxis")
                {
                    errorMessages.AppendLine(String.Format(SyreLio.GmasScriptManager.Model.Properties.Resources.ScriptFileOldMessageAxisNameIsNotSuitable, w.Name));
                    errorMessages.AppendLine();
                }

                var propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Name");

                if (propItemCommad != null)
                {
                    propItemCommad.SetValue(w.Name.ToString());
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Timeout");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.TimeWait.ToString(), "", null, null, w.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Logic");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.Logic.ToString(), "", null, null, w.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Infinite");

                if (propItemCommad != null && w.Infinit != null)
                {

                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.Infinit.Value.ToString(), "", null, null, w.Name, "");

                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Enable");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.Enable.ToString(), "", null, null, w.Name, "");
                }

                // The saved OperationalMode text goes into the WaitedOperationalMode item.
                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "WaitedOperationalMode");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.OperationalMode.ToString(), "", null, null, w.Name, "");
                }


                // Both the axis name and the axis type come from the first ConnectionInfo entry,
                // re-read through ToList.
                var axisName = w.ConnectionInfo.ToList()[0].AxisName;
                var axisType = w.ConnectionInfo.ToList()[0].AxisType;

                var axisTarget = model.AxisTargets.FirstOrDefault(a => a.Name == axisName);
                ScriptTargetModel target = null;

                if (axisTarget == null)
                {
                    target = new ScriptTargetModel() { Name = axisName, ID = -1, IsGroup = axisType == "MultipleAxis" ? true : false };

                }

                LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, axisTarget, model.SelectedGmasTarget, target);





                // Same key rule as the other readers; a line already used throws.
                key = Convert.ToInt32(w.Line.ToString());
                loadOldCommands.Add(key, LoadCommand);


            }
        }

        private void SetLoopCommands(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {

            var LoopList = from s in elem.Elements()
                           where s.Name == "Loop"
                           select new
                           {
                               Line = s.Attribute("line").Value,
                               Name = s.Descendants("Name").FirstOrDefault().Value,
                               TimesNumber = s.Descendants("TimesNumber").FirstOrDefault().Value,
                               Enable = s.Descendants("Enable").FirstOrDefault().Value,
                               Condition = from c in s.Descendants("Condition")
                                           select new
                                           {
                                               // Descendants("Name") on the Loop searches at any
                                               // depth, so the loop's own Name is whichever Name
                                               // comes first in document order, which may be one
                                               // inside a Condition.
                                               Name = c.Descendants("Name").FirstOrDefault().Value,
                                               LabelKey = c.Descendants("LabelKey").FirstOrDefault().Value,
                                               Enable = c.Descendants("Enable").FirstOrDefault().Value
                                           }
                           };

            var labelList = from s in elem.Elements()
                            where s.Name == "Label"
                            select new
                            {
                                Line = s.Attribute("line").Value,
                                Name = s.Descendants("Name").FirstOrDefault().Value
                            };

            ScriptCommand scriptCommand = null;
            ScriptCommand LoadCommand = null;
            int? key = -1;

            foreach (var loop in LoopList)
            {
                scriptCommand = (model.AxisCommandRepository.Categories[0].Items[2] as ScriptCommand);

                // The template is used only as a source here; nothing is written on it beforehand.
                LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, model.AxisTargets[0], model.SelectedGmasTarget, null);




                // TimesNumber text goes into the created command's IterationsNumber item.
                var propIterations = LoadCommand.PropertyList.FirstOrDefault(p => p.Name == "IterationsNumber");

                if (propIterations != null)
                {
                    _loadPropItemsUtils.SetPropItem(propIterations, loop.TimesNumber.ToString(), "", null, null, loop.Name, "");
                }


                key = Convert.ToInt32(loop.Line.ToString());


                // The label key comes from the first Condition child. A Loop without one makes
                // FirstOrDefault return null, and reading LabelKey then throws.
                var commandLabelkey = labelList.FirstOrDefault(l => l.Name == loop.Condition.FirstOrDefault().LabelKey);


                // Without a matching Label, neither the loop nor its label command is stored, and
                // no warning is added.
                if (commandLabelkey != null)
                {
                    var labelCommand = (LoadCommand as JunctionCommand).LabelCommand;

                    int commandCounter;
                    // Uses the same counter rule as jumps: the first digit run in the loop name,
                    // or 1 when none parses.
                    if (!int.TryParse(Regex.Match(loop.Name, @"\d+").Value, out commandCounter))
                        commandCounter = 1;

                    (LoadCommand as JunctionCommand).CommandCounter = commandCounter;

                    loadOldCommands.Add(key, labelCommand);


                    // The key moves to the Label's line, so the loop command itself is placed
                    // where the Label was in the file.
                    key = Convert.ToInt32(commandLabelkey.Line.ToString());


                    loadOldCommands.Add(key, LoadCommand);

                }



            }

        }


        /// <summary>
        /// Builds condition commands from ConditionII elements, using item 0 of the first category.
        /// The name is set with SetValue, while the label key, enable, logic and condition type go
        /// through the helper. The checked value goes to the CheckedOpMode item or to a PLC-state
        /// item. Storage works as for Jump: the condition at its own line and its label command at
        /// the referenced Label's line, and only when that Label exists.
        /// </summary>
        private void SetConditionCommands(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {



            #region definig
            var ConditionList = from s in elem.Elements()
                                where s.Name == "ConditionII"
                                select new
                                {
                                    Line = s.Attribute("line").Value,
                                    Name = s.Descendants("Name").FirstOrDefault().Value,
                                    LabelKey = s.Descendants("LabelKey").FirstOrDefault().Value,
                                    Enable = s.Descendants("Enable").FirstOrDefault().Value,
                                    Logic = s.Descendants("Logic").FirstOrDefault().Value,
                                    ConditionType = s.Descendants("ConditionType").FirstOrDefault().Value,
                                    ConnectionInfo = from c in s.Descendants("ConnectionInfo")
                                                     select new
                                                     {
                                                         // Every condition needs a ConnectionInfo, because
                                                         // the axis lookup below reads it whatever the
                                                         // condition type.
                                                         AxisName = c.Descendants("AxisName").FirstOrDefault().Value,
                                                         AxisType = c.Descendants("AxisType").FirstOrDefault().Value
                                                     },

                                    GmasParameterCheck = from c in s.Descendants("GmasParameterCheck")
                                                         select new
                                                         {
                                                             // The GmasParameterCheck attribute is read with
                                                             // Value, but only for the checks actually
                                                             // enumerated, here just the first one through
                                                             // First(); when it is missing, that read throws.
                                                             ParameterCheck = c.Attribute("GmasParameterCheck").Value,
                                                             RequestedValue = c.Descendants("RequestedValue").FirstOrDefault().Value
                                                         }
                                };

            var labelList = from s in elem.Elements()
                            where s.Name == "Label"
                            select new
                            {
                                Line = s.Attribute("line").Value,
                                Name = s.Descendants("Name").FirstOrDefault().Value
                            };
            #endregion
            ScriptCommand scriptCommand;
            ScriptCommand LoadCommand;
            int? key = -1;

            foreach (var wait in ConditionList)
            {
                scriptCommand = (model.AxisCommandRepository.Categories[0].Items[0] as ScriptCommand);

                IPropItem propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Name");

                if (propItemCommad != null)
                {
                    propItemCommad.SetValue(wait.Name.ToString());
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "LabelKey");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, wait.LabelKey.ToString(), "", null, null, wait.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Enable");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, wait.Enable.ToString(), "", null, null, wait.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Logic");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, wait.Logic.ToString(), "", null, null, wait.Name, "");
                }


                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "ConditionType");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, wait.ConditionType.ToString(), "", null, null, wait.Name, "");
                }


                // Exact text "OpMode". In both branches First() throws InvalidOperationException
                // when the step has no GmasParameterCheck child.
                if (wait.ConditionType == "OpMode")
                {


                    propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "CheckedOpMode");

                    if (propItemCommad != null)
                    {
                        _loadPropItemsUtils.SetPropItem(propItemCommad, wait.GmasParameterCheck.First().RequestedValue.ToString(), "", null, null, wait.Name, "");
                    }
                }
                else
                {
                    var axisType = wait.ConnectionInfo.FirstOrDefault().AxisType;

                    // The exact text "SingleAxis" chooses CheckedPLCStateSingle, and anything else
                    // chooses CheckedPLCStateMultiple; the axis type is passed to the helper in
                    // both cases.
                    if (wait.ConnectionInfo.FirstOrDefault().AxisType == "SingleAxis")
                    {
                        propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "CheckedPLCStateSingle");



                        if (propItemCommad != null)
                        {
                            _loadPropItemsUtils.SetPropItem(propItemCommad, wait.GmasParameterCheck.First().RequestedValue.ToString(), "", null, null, wait.Name, axisType);
                        }



                    }
                    else
                    {
                        propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "CheckedPLCStateMultiple");

                        if (propItemCommad != null)
                        {
                            _loadPropItemsUtils.SetPropItem(propItemCommad, wait.GmasParameterCheck.First().RequestedValue.ToString(), "", null, null, wait.Name, axisType);
                        }

                    }

                }


                // Even an OpMode condition takes its axis from the first ConnectionInfo, so
                // without one this line throws.
                var axisName = wait.ConnectionInfo.FirstOrDefault().AxisName;


                var axisTarget = model.AxisTargets.FirstOrDefault(a => a.Name == axisName);
                ScriptTargetModel target = null;

                if (axisTarget == null)
                {
                    // Read again inside this block because the axisType above belongs to the else
                    // branch of the condition type; the value is the same first-entry type.
                    var axisType = wait.ConnectionInfo.FirstOrDefault().AxisType;

                    target = new ScriptTargetModel() { Name = axisName, ID = -1, IsGroup = axisType == "MultipleAxis" ? true : false };

                }


                LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, axisTarget, model.SelectedGmasTarget, target);




                key = Convert.ToInt32(wait.Line.ToString());




                // Matches the Label by exact Name against LabelKey; the first Label in document
                // order wins.
                var commandLabelkey = labelList.FirstOrDefault(l => l.Name == wait.LabelKey);


                if (commandLabelkey != null)
                {
                    var labelCommand = (LoadCommand as JunctionCommand).LabelCommand;

                    int commandCounter;
                    // Same counter rule as jumps and loops: the first digit run of the condition's
                    // name, or 1.
                    if (!int.TryParse(Regex.Match(wait.Name, @"\d+").Value, out commandCounter))
                        commandCounter = 1;

                    (LoadCommand as JunctionCommand).CommandCounter = commandCounter;

                    // The condition is stored before its label. A clash on the label's line throws
                    // after the condition is already in the dictionary.
                    loadOldCommands.Add(key, LoadCommand);


                    key = Convert.ToInt32(commandLabelkey.Line.ToString());


                    loadOldCommands.Add(key, labelCommand);

                }


            }
        }

        /// <summary>
        /// Builds Wait Parameter Condition commands from item 1 of the wait category. Name,
        /// timeout, infinite flag, enable, operation, WaitedValue (from lValue) and dValue are
        /// written on the template. The axis comes from the first GetParameter's first
        /// ConnectionInfo. After creation, the array index and parameter number are written on the
        /// created command, which is then passed through the factory a second time before it is
        /// stored.
        /// </summary>
        private void SetWaitParmsCondition(XElement elem, Dictionary<int?, IScriptCommandItem> loadOldCommands, GmasScriptModel loadedGmasSciptModel, GmasScriptManagerToolModel model)
        {
            #region declaring
            var WaitPmList = from s in elem.Elements()
                             where s.Name == "Wait_Parameter_Condition"
                             select new
                             {
                                 // Here Infinit is read with Value, so unlike Wait State and Wait
                                 // Operational Mode it is required. Name and Enable are searched
                                 // at any depth and may match elements inside GetParameter if
                                 // those come first in document order.
                                 Line = s.Attribute("line").Value,
                                 Name = s.Descendants("Name").FirstOrDefault().Value,
                                 TimeWait = s.Descendants("TimeWait").FirstOrDefault().Value,
                                 Infinit = s.Descendants("Infinit").FirstOrDefault().Value,
                                 Enable = s.Descendants("Enable").FirstOrDefault().Value,
                                 Operation = s.Descendants("Operation").FirstOrDefault().Value,
                                 lValue = s.Descendants("lValue").FirstOrDefault().Value,
                                 dValue = s.Descendants("dValue").FirstOrDefault().Value,

                                 GetParameter = from g in s.Descendants("GetParameter")
                                                select new
                                                {
                                                    // Only the first GetParameter is ever used below;
                                                    // its Enable, Value, ValueType, Permission and
                                                    // ucEnable are still projected and must exist.
                                                    ParameterNumber = g.Descendants("ParameterNumber").FirstOrDefault().Value,
                                                    ParameterName = g.Descendants("ParameterName").FirstOrDefault().Value,
                                                    ParameterType = g.Descendants("ParameterType").FirstOrDefault().Value,
                                                    ParameterArrIndex = g.Descendants("ParameterArrIndex").FirstOrDefault().Value,
                                                    Permission = g.Descendants("Permission").FirstOrDefault().Value,
                                                    ucEnable = g.Descendants("ucEnable").FirstOrDefault().Value,
                                                    ValueType = g.Descendants("ValueType").FirstOrDefault().Value,
                                                    Value = g.Descendants("Value").FirstOrDefault().Value,
                                                    Enable = g.Descendants("Enable").FirstOrDefault().Value,

                                                    ConnectionInfo = from c in g.Descendants("ConnectionInfo")
                                                                     select new
                                                                     {
                                                                         AxisName = c.Descendants("AxisName").FirstOrDefault().Value,
                                                                         AxisType = c.Descendants("AxisType").FirstOrDefault().Value
                                                                     }
                                                }
                             };
            #endregion
            
            ScriptCommand scriptCommand = null;
            ScriptCommand LoadCommand = null;
            int? key = -1;


            foreach (var w in WaitPmList)
            {
                scriptCommand = (((model.AxisCommandRepository.Categories[0].Items[4]) as ScriptCommandCategory).Items[1] as ScriptCommand);

                var propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Name");
                if (propItemCommad != null)
                {
                    propItemCommad.SetValue(w.Name.ToString());
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Timeout");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.TimeWait.ToString(), "", null, null, w.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Infinite");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.Infinit.ToString(), "", null, null, w.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Enable");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.Enable.ToString(), "", null, null, w.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "Operation");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.Operation.ToString(), "", null, null, w.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "WaitedValue");

                if (propItemCommad != null)
                {
                    // WaitedValue always takes the lValue text, and the dValue text goes to a
                    // separate dValue item when the command has one.
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.lValue.ToString(), "", null, null, w.Name, "");
                }

                propItemCommad = scriptCommand.PropertyList.FirstOrDefault(p => p.Name == "dValue");

                if (propItemCommad != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemCommad, w.dValue.ToString(), "", null, null, w.Name, "");
                }



                // At least one GetParameter with at least one ConnectionInfo is required;
                // ToList()[0] throws ArgumentOutOfRangeException when either is empty.
                var axisName = w.GetParameter.ToList()[0].ConnectionInfo.ToList()[0].AxisName;
                var axisType = w.GetParameter.ToList()[0].ConnectionInfo.ToList()[0].AxisType;


                var axisTarget = model.AxisTargets.FirstOrDefault(a => a.Name == axisName);
                ScriptTargetModel target = null;

                // A missing axis gets a placeholder with ID -1 that is a group only for
                // "MultipleAxis", as in the other readers.
                if (axisTarget == null)
                {
                    target = new ScriptTargetModel() { Name = axisName, ID = -1, IsGroup = axisType == "MultipleAxis" ? true : false };

                }

                LoadCommand = ScriptCommandFactory.CreateScriptCommand(scriptCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, axisTarget, model.SelectedGmasTarget, target);


                // The array index is written on the created command, as in the Set Parameter
                // reader.
                var propItemPN = LoadCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterArrIndex");

                if (propItemPN != null)
                {
                    _loadPropItemsUtils.SetPropItem(propItemPN, w.GetParameter.ToList()[0].ParameterArrIndex.ToString(), "", null, null, w.Name, "");
                }


                // Same first entry as above, reached through FirstOrDefault; "SingleAxis" selects
                // the non-group ParameterNumber item and any other text the group item.
                if (w.GetParameter.FirstOrDefault().ConnectionInfo.FirstOrDefault().AxisType == "SingleAxis")
                {
                    propItemPN = LoadCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterNumber" && (p is AxisDependentPropItem<ListItemModel>) && !(p as AxisDependentPropItem<ListItemModel>).IsForGroup);
                }
                else
                {
                    propItemPN = LoadCommand.PropertyList.FirstOrDefault(p => p.Name == "ParameterNumber" && (p is AxisDependentPropItem<ListItemModel>) && (p as AxisDependentPropItem<ListItemModel>).IsForGroup);
                }


                if (propItemPN != null)
                {
                    // ParameterNumber is written with the number and name stored in the step's
                    // first GetParameter.
                    _loadPropItemsUtils.SetPropItem(propItemPN, w.GetParameter.ToList()[0].ParameterNumber.ToString(), w.GetParameter.ToList()[0].ParameterName.ToString(), null, null, w.Name, "");
                }

                // The created command is used as the source of a second CreateScriptCommand call
                // with the same target but no placeholder, and the result replaces LoadCommand as
                // the value stored. When the axis was not found, axisTarget is null and this call
                // also gets a null placeholder.
                LoadCommand = ScriptCommandFactory.CreateScriptCommand(LoadCommand, true, loadedGmasSciptModel, loadedGmasSciptModel.AxesManager, model.AxisTargets, axisTarget, model.SelectedGmasTarget, null);

                // Same key rule as the other readers; a line already used by an earlier stored
                // item makes Add throw.
                key = Convert.ToInt32(w.Line.ToString());
                loadOldCommands.Add(key, LoadCommand);


            }

        }
        #endregion
    }
}
