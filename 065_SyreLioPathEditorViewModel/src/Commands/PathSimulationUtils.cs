/*
 * Helpers for the path-simulation editor. They compute axis counts and display names for group or
 * axis targets, build sort keys for axes and format arrays of values as strings. They also decide
 * whether a table row must wait for earlier rows that move overlapping axes or groups. The in-use
 * checks scan a table's non-comment rows by target name and ACS mode. Every method reads only its
 * arguments and shared helpers such as KinematicNamesHelper, FormatConverter and Resources, so the
 * class holds no state between calls.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Utils;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.UI.WPF;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    public class PathSimulationUtils
    {
        /// <summary>
        /// A GMAS group reports the count of its Axes dictionary and an InvalidTarget its stored
        /// NumOfAxes. Any other target, including null, gives 0.
        /// </summary>
        public int GetGroupAxesDimension(TargetModel target)
        {
            int numOfAxes = 0;
            GMASGroupTargetModel instGroup = target as GMASGroupTargetModel;
            if (instGroup != null)
            {
                numOfAxes = instGroup.Axes.Count;
            }
            else
            {
                InvalidTarget invalidTarget = target as InvalidTarget;
                if (invalidTarget != null)
                {
                    numOfAxes = invalidTarget.NumOfAxes;
                }
            }

            return numOfAxes;
        }

        /// <summary>
        /// GMAS groups are sent to the overload below, where numOfAxis is ignored. For other
        /// targets, ACS mode gives one placeholder name per axis for an InvalidTarget and null for
        /// anything else. Non-ACS mode builds kinematic names from the target's own name.
        /// </summary>
        public List<string> GetGroupAxesNames(TargetModel groupTarget, int numOfAxis, bool isACS_Mode, bool showAllAxes)
        {
            if (groupTarget is GMASGroupTargetModel)
            {
                return GetGroupAxesNames(groupTarget as GMASGroupTargetModel, isACS_Mode, showAllAxes);
            }

            if (isACS_Mode)
            {
                InvalidTarget invalidTarget = groupTarget as InvalidTarget;
                if (invalidTarget != null)
                {
                    List<string> result = new List<string>();
                    // The first list is replaced at once. The result is numOfAxis copies of the NA
                    // text, for example three entries when numOfAxis is 3.
                    result = Enumerable.Repeat<string>(Resources.NAText, numOfAxis).ToList(); ;
                    return result;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return GetGroupMCSAxesName(groupTarget, numOfAxis, showAllAxes);
            }
        }

        /// <summary>
        /// Each name is the group name, a dot and the kinematic name for index i. When showAllAxes
        /// is set, 16 names are built whatever numOfAxis is.
        /// </summary>
        private List<string> GetGroupMCSAxesName(TargetModel groupTarget, int numOfAxis, bool showAllAxes)
        {
            List<string> axesNames = new List<string>();
            int axesNumber = showAllAxes ? 16 : numOfAxis;
            for (int i = 0; i < axesNumber; i++)
            {
                axesNames.Add(string.Format("{0}.{1}", groupTarget.Name, KinematicNamesHelper.Instance.GetKinematicNameByIndex(i)));
            }

            return axesNames;
        }

        public List<string> GetGroupAxesNames(GMASGroupTargetModel groupTarget, bool isACS_Mode, bool showAllAxes)
        {
            if (isACS_Mode)
            {
                List<string> result = new List<string>();
                // In ACS mode the names are the group's axis keys, in the dictionary's enumeration
                // order.
                result = groupTarget.Axes.Keys.ToList();
                return result;
            }
            else
            {
                return GetGroupMCSAxesName(groupTarget, groupTarget.Axes.Count, showAllAxes);
            }
        }

        /// <summary>
        /// An MCS axis inside a group sorts by its group name followed by its index in the group,
        /// for example group "G" and index 2 give "G2". Every other axis sorts by its own name.
        /// </summary>
        public string GetAxisNameToSort(AxisElement axis)
        {
            PathSimulAxisElement pathSimulAxis = axis as PathSimulAxisElement;
            if (pathSimulAxis != null && pathSimulAxis.IsMCS && !pathSimulAxis.IsGroup)
            {
                return pathSimulAxis.GroupName + pathSimulAxis.IndexInGroup;
            }

            return axis.Name;
        }

        /// <summary>
        /// sort rowsForExec in order to know which of them are relevant to the 'current' table row waiting's conditions
        /// when finished - NONE_MOTION procedure is not checked ONLY if rowModel.IsGroupWaitForEnd
        /// </summary>
        /// <param name="rowModel">the table's row being inspected</param>
        /// <param name="rowsForExec">all rows affected by rowModel</param>
        /// <param name="levelFromIndex">if a wf is required only for those axes whose index is bigger than levelFromIndex</param>
        /// <param name="waitForTargets">initialize this field if an axis or a group should be checked if 'in motion' according to rowModel</param>
        /// <returns>true if a wf action is required, false otherwise</returns>
        public bool WaitForGroupIsRequired(PathSimulationTableRowModel rowModel, List<TableRowModel> rowsForExec, int levelFromIndex, List<SimulationTarget> waitForTargets)
        {
            // The group and single-axis cases use the same descending scan but stop under
            // different rules. Only rows with a lower Index than rowModel are examined. The scan
            // ends at the first row below levelFromIndex. For example, with rowModel at 5,
            // levelFromIndex 3 and rows 6, 4, 3 and 2, row 6 is skipped, rows 4 and 3 are examined
            // and row 2 ends the scan.
            GMASGroupTargetModel groupTarget = rowModel.Target as GMASGroupTargetModel; 
            if (groupTarget != null)
            {
                foreach (TableRowModel row in rowsForExec.OrderByDescending(x => x.Index))
                {
                    PathSimulationTableRowModel pathRow = row as PathSimulationTableRowModel;
                    if (row.Index < rowModel.Index) // no need to check myself (rowModel)
                    {
                        if (row.Index < levelFromIndex) // all previous tasks have ended for sure 
                        {
                            // In the group case, reaching the level boundary reports whatever
                            // targets have been collected so far. That includes any the caller put
                            // in the list before the call.
                            return waitForTargets.Count > 0;
                        }

                        TargetModel target = pathRow.Target;
                        if (target != rowModel.Target) // cannot work on the same group
                        {
                            GMASGroupTargetModel tempGroup = target as GMASGroupTargetModel;
                            if (tempGroup == null)
                            {
                                // A single axis is collected when its name is one of this group's
                                // axis keys. It is recorded as a non-group target.
                                if (groupTarget.Axes.Any(a => a.Key.Equals(target.Name)))
                                {
                                    waitForTargets.Add(new SimulationTarget(target, false, false));
                                }
                            }
                            else
                            {
                                // Another group is collected when the two groups share at least
                                // one axis key. It is recorded with that row's ACS mode.
                                if (tempGroup.Axes.Any(a => groupTarget.Axes.Any(x => x.Key.Equals(a.Key))))
                                {
                                    waitForTargets.Add(new SimulationTarget(target, true, pathRow.IsACS_Mode));
                                }
                            }
                        }
                        else
                        {
                            // An earlier row on the same group stops the scan. A change of ACS
                            // mode between the two rows always forces a wait on that group. The
                            // same mode requires a wait only if other targets were already
                            // collected.
                            if (pathRow.IsACS_Mode != rowModel.IsACS_Mode)
                            {
                                waitForTargets.Add(new SimulationTarget(target, true, pathRow.IsACS_Mode));
                                return true;
                            }
                            else
                            {
                                return waitForTargets.Count > 0;
                            }
                        }
                    }
                }
            }
            else
            {
                // For a single-axis row, the scan stops with false at the level boundary or at an
                // earlier row on the same axis. This holds even if the list already holds targets.
                TargetModel axisTarget = rowModel.Target;
                foreach (TableRowModel row in rowsForExec.OrderByDescending(x => x.Index))
                {
                    PathSimulationTableRowModel pathRow = row as PathSimulationTableRowModel;
                    if (row.Index < rowModel.Index) // no need to check myself (rowModel)
                    {
                        if (row.Index < levelFromIndex) // all previous tasks have ended for sure 
                        {
                            return false;
                        }

                        if (pathRow.Target == rowModel.Target) 
                        {
                            return false;
                        }

                        GMASGroupTargetModel tempGroup = pathRow.Target as GMASGroupTargetModel;
                        if (tempGroup != null)
                        {
                            // The first earlier group that contains this axis by name is added and
                            // ends the scan with true.
                            if (tempGroup.Axes.Any(a => a.Key.Equals(axisTarget.Name)))
                            {
                                waitForTargets.Add(new SimulationTarget(tempGroup, true, pathRow.IsACS_Mode));
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached when the scan finds no stopping row. The answer depends only on whether the
            // list is non-empty.
            return waitForTargets.Count > 0;
        }

        /// <summary>
        /// formate and joins an array with a separator
        /// used for multiple types of arrays (int, double...)
        /// </summary>
        public string JoinFormattedNullableArray(string nullToVal, Array array, int dimension, string valuesSeparator)
        {
            List<string> paramStringsList = new List<string>();
            // The count is clamped to the array length, so a dimension of 5 on a 3-element array
            // formats 3 values. A dimension of zero or less gives an empty string.
            dimension = Math.Min(dimension, array.Length);

            for (int i = 0; i < dimension; i++)
            {
                paramStringsList.Add(FormatValue(array.GetValue(i), nullToVal));
            }

            return string.Join(valuesSeparator, paramStringsList);
        }

        public string FormatValue(object value, string nullToVal)
        {
            if (value == null)
            {
                return nullToVal;
            }

            // Non-null values are converted to double before formatting, so ints, doubles and
            // other convertible types all share one exponent format.
            return FormatConverter.ExponentFormat(Convert.ToDouble(value), "double", 5, true, true, 4, null);
        }
        
        /// <summary>
        /// checks if the axis or the group is in use in the given table
        /// </summary>
        /// <param name="axis">the axis to check</param>
        public bool IsAxisInUsedInTable(AxisElement axis, TableEditingBaseModel tableModel)
        {
            PathSimulAxisElement axisEl = axis as PathSimulAxisElement;
            if (axisEl != null)
            {
                // An MCS axis that belongs to a group counts as used when its group appears in a
                // non-ACS row. A group element is checked in the opposite mode to its MCS flag, so
                // an MCS group looks for non-ACS rows.
                if (!axisEl.IsGroup && axisEl.IsMCS)
                {
                    return IsGroupInUsedInTable(axisEl.GroupName, false, tableModel);
                }
                else if (axisEl.IsGroup)
                {
                    return IsGroupInUsedInTable(axisEl.Target.Name, !axisEl.IsMCS, tableModel);
                }
            }
            
            // Anything else is looked up by its own name. This includes elements that are not
            // PathSimulAxisElement and non-MCS single axes.
            return IsAxisInUsedInTable(axis.Name, axis.IsGroup, tableModel);
        }

        private bool IsGroupInUsedInTable(string groupName, bool isACS, TableEditingBaseModel tableModel)
        {
            // A group is in use only if a non-comment row targets it by name and in the same ACS
            // mode.
            if (!tableModel.TableRows.Any(x =>
                                          !(x as PathSimulationTableRowModel).Comment &&
                                          (x as PathSimulationTableRowModel).Target != null &&
                                          (x as PathSimulationTableRowModel).Target.Name == groupName &&
                                          (x as PathSimulationTableRowModel).IsACS_Mode == isACS))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// checks if the axis or the group is in use in the given table
        /// </summary>
        /// <param name="targetName">the name of the axis or group to check</param>
        public bool IsAxisInUsedInTable(string targetName, bool isGroup, TableEditingBaseModel tableModel)
        {
            // A direct match on a non-comment row's target name is enough.
            if (!tableModel.TableRows.Any(x =>
                                          !(x as PathSimulationTableRowModel).Comment &&
                                          (x as PathSimulationTableRowModel).Target != null &&
                                          (x as PathSimulationTableRowModel).Target.Name == targetName))
            {
                // Failing that, a single axis also counts as used when an ACS-mode row targets a
                // group whose axis keys include its name. Groups never match this second test.
                if (!tableModel.TableRows.Any(x =>
                                              !(x as PathSimulationTableRowModel).Comment &&
                                              (x as PathSimulationTableRowModel).Target != null && !isGroup &&
                                              (x as PathSimulationTableRowModel).IsACS_Mode &&
                                              (x as PathSimulationTableRowModel).Target.TargetType == TargetType.Group &&
                                              ((x as PathSimulationTableRowModel).Target as GMASGroupTargetModel).Axes.Any(a => a.Key == targetName)))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
