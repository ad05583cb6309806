using System.Linq;
using SyreLio.ECAMTableEditor.Model.Data.TableActions;
using SyreLio.ECAMTableEditor.Model.Data.UndoableActions;
using SyreLio.Target.Model.UserUnits;
using SyreLio.View.Model.TableEditor;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ECAMTableEditor.Model.Data.DataModels
{
    /// <summary>
    /// Represents a GMAS ECAM Table Data Model
    /// </summary>
    public class GmasECAMTableDataModel : ECAMTableDataModelWithDynamicMaster
    {
        #region Constructors

        public GmasECAMTableDataModel()
        {
            
        }

        public GmasECAMTableDataModel(MasterPointsModel masterPoints)
            : base(masterPoints)
        {
            
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fix Master Position Gap
        /// </summary>
        /// <param name="settings">GMASECAMTableSettings</param>
        /// <param name="shiftToZero">Shift to zero</param>
        public void FixRowsMasterPositionGap(GMASECAMTableSettings settings, bool shiftToZero = false)
        {
            // master pos gap must be fixed
            if (!settings.IsMasterGapFixed)
            {
                return;
            }

            // no rows in table
            if (TableRows.Count() < 1)
            {
                return;
            }

            // With shiftToZero the positions restart at 0; otherwise the first row keeps its
            // position and later rows are spaced from it.
            double counter = shiftToZero ? 0 : (TableRows[0] as GMASECAMTableRowModel).MasterPos.Position; // get the start counter position
            int gap = 0;
            ValuesChangedUndoableAction paramActions = new ValuesChangedUndoableAction();
            foreach (GMASECAMTableRowModel row in TableRows)
            {
                // for don't call undo command
                row.MasterPos.IsInternalChange = true;

                double oldMasterGap = row.MasterPos.Position;

                // update the counter first for the displaying
                row.MasterPos.Position = counter + gap++ * settings.MasterGapValue;

                // add undo action if we have new position
                if (oldMasterGap != row.MasterPos.Position)
                {
                    paramActions.Add(new ValueChangedUndoableAction(oldMasterGap, row.MasterPos.Position, (int)TableSettingsColumns.MasterPosition, row.Index));
                }
                
                row.MasterPos.IsInternalChange = false;
            }

            // add undo command 
            if (!paramActions.IsActionsDataEmpty())
            {
                UndoModel.AddUndoCommand(paramActions);
            }
        }

        /// <summary>
        /// Change Curve Styles In All Rows
        /// </summary>
        /// <param name="settings">GMASECAMTableSettings</param>
        public void ChangeAllCurveStyles(GMASECAMTableSettings settings)
        {
            // curve styles must be fixed
            if (!settings.IsCurveStyleFixed)
            {
                return;
            }

            // no rows in table
            if (TableRows.Count() < 1)
            {
                return;
            }

            var paramActions = new ValuesChangedUndoableAction();

            // Every row changes, including the first. All changes go into one action, so a single
            // undo reverts the whole style change.
            foreach (GMASECAMTableRowModel row in TableRows)
            {
                row.Ignore = true;
                paramActions.Add(new ValueChangedUndoableAction(row.CurveStyle, settings.CurveStyle, (int)TableSettingsColumns.CurveStyle, row.Index));
                row.CurveStyle = settings.CurveStyle;
                row.Ignore = false;
            }

            // add undo command, if curve changed only
            if (!paramActions.IsActionsDataEmpty())
            {
                UndoModel.AddUndoCommand(paramActions);
            }
        }

        /// <summary>
        /// Validate the cycle time for specific model row
        /// </summary>
        /// <param name="index">row index</param>
        /// <param name="masterSpeed">current master machine speed</param>
        /// <param name="masterTrg">master target model</param>
        /// <param name="selectedTarget">selected target</param>
        public void ValidateCycleTime(int index, double masterSpeed, TargetModel masterTrg, TargetModel selectedTarget)
        {
            // cannot validate approximation
            if (masterTrg == null || selectedTarget == null)
            {
                return;
            }

            // get cycle time value
            uint cycleTimeValue = 0;
            PositionDisplayUnits masterPosUnits = PositionDisplayUnits.NoConversion;
            VelocityDisplayUnits masterVelUnits = VelocityDisplayUnits.NoConversion; 
            double userDefinedFactorPos = 1, userDefinedFactorVel = 1;
            // Unit factors come only from a GMAS network master; other targets keep the default
            // units and factor 1.
            if (masterTrg != null && masterTrg is GMASNetworkTargetModel)
            {
                masterPosUnits = (masterTrg as GMASNetworkTargetModel).PositionDisplayUnits;
                masterVelUnits = (masterTrg as GMASNetworkTargetModel).VelocityDisplayUnits;
                userDefinedFactorPos = (masterTrg as GMASNetworkTargetModel).PositionUserUnitsFactor;
                userDefinedFactorVel = (masterTrg as GMASNetworkTargetModel).VelocityUserUnitsFactor;
            }
            if (selectedTarget != null && selectedTarget.Parameters != null)
            {
                cycleTimeValue = selectedTarget.Parameters.CycleTime;
            }

            // find prev index according index
            int prevIndex = index - 1;

            // bad index
            if (prevIndex < 1 || TableRows.Count <= prevIndex)
            {
                return;
            }

            // get the row by index
            GMASECAMTableRowModel row = null;
            if (TableRows[prevIndex] is GMASECAMTableRowModel)
            {
                row = TableRows[prevIndex] as GMASECAMTableRowModel;
            }
            else
            {
                return;
            }

            // incase of 0 cycle time , disable error
            if (cycleTimeValue <= 0)
            {
                row.CycleTimeError = false;
                return;
            }

            // calculate user units factor 
            double userUnitsFactor = 1;
            if (masterPosUnits != PositionDisplayUnits.NoConversion || masterVelUnits != VelocityDisplayUnits.NoConversion)
            {
                // A zero factor would break the division, so the factor stays 1.
                if (userDefinedFactorPos != 0 && userDefinedFactorVel != 0)
                {
                    userUnitsFactor = userDefinedFactorPos / userDefinedFactorVel;
                }
            }

            // get master diff from current and prev index
            double masterDiff = TableRows[prevIndex].MasterPos - TableRows[prevIndex - 1].MasterPos;

            // get the min cycle time needed according this pos.
            double minCycleTime = System.Math.Abs(userUnitsFactor * masterDiff / masterSpeed); // in sec

            // multiple with 1e6 to get Microsec
            if (cycleTimeValue > minCycleTime * 1e6)
            {
                row.CycleTimeError = true;
                return;
            }

            // otherwise disable error
            row.CycleTimeError = false;
        }

        /// <summary>
        /// Validate the cycle time for all model rows
        /// </summary>
        /// <param name="masterSpeed">current master machine speed</param>
        /// <param name="masterTrg">master target model</param>
        /// <param name="selectedTarget">selected target</param>
        public void ValidateCycleTime(double masterSpeed, TargetModel masterTrg, TargetModel selectedTarget)
        {
            // go over all model rows one by one
            for (int i = 1; i < TableRows.Count; i++)
            {
                // Passes i + 1 so the row at index i is checked against the row before it.
                ValidateCycleTime(i + 1, masterSpeed, masterTrg, selectedTarget);
            }
        }

        /// <summary>
        /// Validate gap between table rows
        /// </summary>
        /// <param name="settings">GeneralSettingsModel</param>
        public void ValidateMasterGap(GeneralSettingsModel settings)
        {
            GMASECAMTableSettings gmasECAMSettings = settings as GMASECAMTableSettings;

            if (gmasECAMSettings == null)
            {
                return;
            }

            // master pos gap must be fixed
            if (!gmasECAMSettings.IsMasterGapFixed)
            {
                return;
            }

            for (int i = 0; i < TableRows.Count - 1; i++)
            {
                if ((TableRows[i + 1].MasterPos - TableRows[i].MasterPos) != gmasECAMSettings.MasterGapValue)
                {
                    // One uneven gap turns off the fixed-gap setting, so the gap is no longer
                    // applied to the table.
                    gmasECAMSettings.IsMasterGapFixed = false;
                    return;
                }
            }
        }

        #endregion
    }
}
