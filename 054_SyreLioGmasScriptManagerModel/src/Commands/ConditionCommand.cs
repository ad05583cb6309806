/*
 * Evaluates one condition at run time and, when the result differs from the wanted one, jumps
 * forward to its paired end label so the commands in between are skipped. Execute first checks
 * that the label comes after this command. It then reads the condition kind and its settings from
 * PropertyList. Next it compares a PLC state, an operation mode or a parameter value, read through
 * runtimeModel.GMASCommunication, against the configured value. PropertyValueChanged keeps
 * AxisTarget in step with the axis selector that the current condition kind uses.
 */
using System;
using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasScriptManager.Model.Properties;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class ConditionCommand : JunctionCommand, IDependentCommand
    {
        #region constants

        /// <summary>
        /// Message of the exception Execute throws when the parameter selector holds no parameter
        /// model.
        /// </summary>
        private const string SCRIPT_EXCEPTION_PARAMETER_IS_NULL = "CommandParameterIsNull";

        #endregion constants

        #region members

        private ScriptTargetModel _axisTarget;

        #endregion members

        #region properties

        /// <summary>
        /// The axis or group the condition is read from; both Execute and PropertyValueChanged
        /// assign it.
        /// </summary>
        public ScriptTargetModel AxisTarget
        {
            get { return _axisTarget; }
            set
            {
                _axisTarget = value;
                // A display name needs a Name, so while Name is empty the refresh waits for the
                // first NameChanged event, whose handler then unsubscribes itself.
                if (!string.IsNullOrEmpty(Name))
                    RefreshDisplayName();
                else
                    NameChanged += DependentCommand_NameChanged;
            }
        }

        #endregion properties

        #region constructors

        public ConditionCommand()
        {
            IsSetParameters = true;
        }

        #endregion constructors

        #region methods

        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);

            // Assert that directive command is executed before this command. 
            var currentIndex = runtimeModel.ScriptModel.CommandList.IndexOf(this);
            var labelIndex = runtimeModel.ScriptModel.CommandList.IndexOf(LabelCommand);
            // The paired end label must come after this command; if it sits earlier, the run stops
            // in the Error state instead of jumping.
            if (labelIndex < currentIndex)
            {
                runtimeModel.ErrorMessage = SyreLio.Tools.Model.Properties.Resources.ConditionOrder_ErrorMessage;
                runtimeModel.RunningState = GmasScriptRunningState.Error;
                return;
            }

            var currCondition = false;

            // Several selectors have names containing AxisName (AxisName, ConditionAllAxisNames,
            // ConditionSingleAxisNames, ConditionGroupAxisName); visibility decides which one
            // applies, and with none visible AxisTarget becomes null.
            var axisSelectionProp = PropertyList.FirstOrDefault(x => x.Name.Contains("AxisName") && x.IsPropertyVisible);
            AxisTarget = (axisSelectionProp != null) ? (ScriptTargetModel) axisSelectionProp.GetValue() : null;
            // Kinds 1 and 2 are PLC state and operation mode; every other value is treated as a
            // parameter comparison.
            var conditionType = (int)PropertyList.First(x => x.Name == "ConditionType").GetValue();

            if (conditionType == 1) //PLCState
            {
                var plcState = runtimeModel.GMASCommunication.ReadStatus(AxisTarget);
                // Groups and single axes use different state enums; both are cast to uint so they
                // can be masked against the read status.
                var conditionPlcState = AxisTarget.IsGroup ? (uint)(MC_STATE_GROUP)PropertyList.First(x => x.Name == "CheckedPLCStateMultiple").GetValue() : (uint)(MC_STATE_SINGLE)PropertyList.First(x => x.Name == "CheckedPLCStateSingle").GetValue();
                // The condition holds when any checked bit is set in the status, e.g. status 0x5
                // masked with 0x4 gives 0x4, so true.
                currCondition = (plcState & conditionPlcState) != 0; 
            }
            else if (conditionType == 2) //OpMode
            {
                var conditionOpMode = (OPM402)PropertyList.First(x => x.Name == "CheckedOpMode").GetValue();
                currCondition = conditionOpMode == runtimeModel.GMASCommunication.GetOpMode(AxisTarget);
            }
            else //Parameters
            {
                var parmScriptModel = (ScriptParameterModel)PropertyList.FirstOrDefault(x => x.Name == "ParameterNumber" && x.IsPropertyVisible).GetValue();
                uint prmIndex;
                if (parmScriptModel != null)
                    prmIndex = Convert.ToUInt32(parmScriptModel.ParameterNumber);
                else
                    throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);

                var prmArrIndex = (int) PropertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue();
                var condParamValue = (double) PropertyList.FirstOrDefault(x => x.Name == "ConditionParameterValue").GetValue();
                var condOperation = (string) PropertyList.FirstOrDefault(x => x.Name == "Operation").GetValue();

                // Global parameters are read without an axis and with the model's bool flag; all
                // others are read for AxisTarget at the given array index.
                var currParamValue = parmScriptModel.IsGlobalParameter ? runtimeModel.GMASCommunication.GetGlobalParameter(prmIndex, prmArrIndex, parmScriptModel.IsBoolParameter) 
												                                                                      : runtimeModel.GMASCommunication.GetParameter(prmIndex, prmArrIndex, AxisTarget);

                // An Operation string outside these six leaves currCondition false. Comparisons
                // are on doubles, so == and != are exact.
                switch (condOperation)
                {
                    case "==":
                        currCondition = currParamValue == condParamValue;
                        break;
                    case "!=":
                        currCondition = currParamValue != condParamValue;
                        break;
                    case ">":
                        currCondition = currParamValue > condParamValue;
                        break;
                    case ">=":
                        currCondition = currParamValue >= condParamValue;
                        break;
                    case "<":
                        currCondition = currParamValue < condParamValue;
                        break;
                    case "<=":
                        currCondition = currParamValue <= condParamValue;
                        break;
                }
            }

            // Logic holds the wanted result: a mismatch jumps to LabelCommand, a match continues
            // with the next command, e.g. Logic false while 5 > 3 is true jumps to the label.
            var wantedCondition = (bool)PropertyList.First(x => x.Name == "Logic").GetValue();

            if (currCondition != wantedCondition)
            {
                runtimeModel.GoToCommand(LabelCommand);
            }
        }

        /// <summary>
        /// Attached by the AxisTarget setter while no name existed; it refreshes once and detaches
        /// so later renames do not trigger it.
        /// </summary>
        public void DependentCommand_NameChanged(object sender, Core.Base.Elements.NamedElementEventArgs e)
        {
            RefreshDisplayName();
            NameChanged -= DependentCommand_NameChanged;
        }

        protected override void PropertyValueChanged(object sender, EventArgs e)
        {
            var senderPropertyItem = sender as IPropItem;
            if (senderPropertyItem != null)
            {
                if (senderPropertyItem != null
                    || senderPropertyItem.Name == "ConditionType" || senderPropertyItem.Name == "ParameterNumber")
                {
                    AxisPropItem axisProp = null;

                    var condType = 0;
                    var condTypeProp = PropertyList.FirstOrDefault(x => x.Name == "ConditionType");
                    if (condTypeProp != null)
                    {
                        condType = (int)condTypeProp.GetValue(); 
                    }

                    // Here 3 selects the parameter kind; the axis selector then depends on whether
                    // the parameter is per axis, a vector, or global.
                    if (condType == 3) //Parameter
                    {
                        var paramProp = PropertyList.FirstOrDefault(x => x.Name == "ParameterNumber") as ParameterPropItem;
                        if (paramProp != null)
                        {
                            var parmScriptModel = paramProp.GetValue() as ScriptParameterModel;
                            if (parmScriptModel != null)
                            {
                                // Axis vectors use ConditionAllAxisNames, axis scalars
                                // ConditionSingleAxisNames, non-axis vectors
                                // ConditionGroupAxisName; any other combination leaves axisProp
                                // null, so AxisTarget is cleared.
                                if (parmScriptModel.IsAxisParameter && parmScriptModel.IsVectorParameter && !parmScriptModel.IsGlobalParameter) //VAR + AXIS
                                {
                                    axisProp = PropertyList.FirstOrDefault(x => x.Name == "ConditionAllAxisNames") as AxisPropItem;
                                }
                                else if (parmScriptModel.IsAxisParameter && !parmScriptModel.IsVectorParameter && !parmScriptModel.IsGlobalParameter) //PAR + AXIS
                                {
                                    axisProp = PropertyList.FirstOrDefault(x => x.Name == "ConditionSingleAxisNames") as AxisPropItem;
                                }
                                else if (parmScriptModel.IsVectorParameter && !parmScriptModel.IsAxisParameter) //VAR + GLOBAL 
                                {
                                    axisProp = PropertyList.FirstOrDefault(x => x.Name == "ConditionGroupAxisName") as AxisPropItem;
                                }
                            }
                        }
                    }
                    else
                    {
                        axisProp = PropertyList.FirstOrDefault(x => x.Name == "AxisName") as AxisPropItem;
                    }

                    ScriptTargetModel axisSelection = null;
                    if (axisProp != null)
                    {
                        axisSelection = (ScriptTargetModel)axisProp.GetValue();
                    }

                    // Assigning only on change avoids running the setter's display-name refresh or
                    // NameChanged subscription when nothing differs.
                    if (AxisTarget != axisSelection)
                    {
                        AxisTarget = axisSelection;
                    }
                }
            }
        }

        #endregion methods
    }
}
