using System;
using Common.Logging;
using System.Linq;
using System.Collections.Concurrent;
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public static class OutputCompareUtils
    {
        #region MEMBERS
        private static readonly ILog log = LogManager.GetLogger(typeof(OutputCompareUtils));
        #endregion // MEMBERS

        /// <summary>
        /// Format OutputCompareX.
        /// </summary>
        public static string GetOLCmd(OutputCompareOutput outputCompareOutput)
        {
            return string.Format("OL[{0}]", (int)outputCompareOutput);
        }

        /// <summary>
        /// Format output selection logic.
        /// </summary>
        public static string GetOutputSelectionLogicValue(OutputCompareModel model)
        {
            if (!model.OutputSelectionLogic)
                return "0";

            return "1";
        }

        /// <summary>
        /// Format GoX (GO1 or GO2). Used for setting the operand of the OL command.
        /// </summary>
        public static string GetGOCmd(OutputCompareModel model)
        {
            return string.Format("GO[{0}]", (int)model.OutputSelection);
        }

        /// <summary>
        /// Get the value of GoX (GO1 or GO2).
        /// </summary>
        public static int GetGOValue(OutputCompareModel model)
        {
            int goVal = 0;
            // The result is 0 when no sensor is selected or the sensor is on neither port.
            if (model.SensorSelectionItem != null)
            {
                DrivePort port = SensorUtils.GetPortBySensorID(model.SensorSelectionItem.SensorID);
                if (port == DrivePort.B)
                    goVal = 2;
                else if (port == DrivePort.A)
                    goVal = 1;
            }
            return goVal;
        }

        /// <summary>
        /// Convert from ms to 100us units for range of 1-12700. [0|1-127|128-255]
        /// </summary>
        public static int GetPulseDuration(OutputCompareModel model, int val)
        {
            int t = 0;
            // Values from 1 to 127 pass through unchanged. Zero and negative values fall to the
            // error branch and return 0.
            if (val >= 1 && val <= 127)
            {
                t = val;
            }
            else if (val > 127)
            {
                // For values above 127, each 100 ms step maps to one code from 128 upward. For
                // example, 200 gives 2 + 126 = 128 and 12700 gives 127 + 126 = 253. Values that
                // are not multiples of 100 are truncated.
                t = (val/100) + (127-1);
            }
            else
            {
                // The format string has one placeholder, so only the command string is written to
                // the log.
                log.ErrorFormat("OutputCompare Pulse Duration {0} out of range", model.GetCommandString("PulseDuration"), val);
            }
            return t;
        }

        /// <summary>
        /// Convert from 1-255 in units of 100us to ms.
        /// </summary>
        public static int CalcPulseDuration(OutputCompareModel model, int val)
        {
            int t = 0;
            if (val >= 1 && val <= 127)
            {
                t = val;
            }
            else if (val > 127)
            {
                // This is the inverse of GetPulseDuration for codes above 127. For example, 128
                // gives (128 - 127 + 1) * 100 = 200 and 253 gives 12700. Zero and negative codes
                // return 0.
                t = (val - 127 + 1)*100;
            }
            return t;
        }

        /// <summary>
        /// Format the proper GV commnad based on input arguments.
        /// </summary>
        public static string GetEntryCmd(OutputCompareModel model, TableEntry entry, string propName)
        {
            string cmd = string.Empty;
            // A null model gives an empty string. Callers must treat an empty string as no
            // command.
            if (model != null)
            {

                // OCNumber 1 uses the GV array, and any other number uses GW.
                string virtArrayName = model.OCNumber == 1 ? "GV" : "GW";

                // Compute the index into virtual array as GV array:

                int index = -1;
                if (model.Mode == OutputCompareMode.TablePositionTime)
                {
                    index = entry.Index;
                }
                else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
                {
                    if (propName == "Pos1")
                    {
                        index = entry.Index;
                    }
                    else
                    {
                        // In this mode Pos2 is stored in the slot after Pos1, so entry.Index must
                        // point at the on slot.
                        index = entry.Index + 1;
                    }
                }
                else
                {
                    // Modes that have no table produce an empty command.
                    return cmd;
                }

                cmd = String.Format("{0}[{1}]", virtArrayName, index);
            }
            return cmd;
        }

        /// <summary>
        /// Get the proper GV value based on input property name.
        /// </summary>
        public static int GetEntryValue(TableEntry entry, string propName)
        {
            if (entry != null)
            {
                if (propName == "Pos1")
                {
                    return entry.Pos1;
                }
                else if (propName == "Pos2")
                {
                    return entry.Pos2;
                }
            }
            // A null entry or any name other than Pos1 or Pos2 gives 0.
            return 0;
        }

        /// <summary>
        /// Format the virtual array access command.
        /// </summary>
        public static string GetVirtualArrayCommand(OutputCompareModel model, int indx)
        {
            string cmd = string.Empty;
            // A null model gives an empty string. GV versus GW follows the same OCNumber rule as
            // GetEntryCmd.
            if (model != null)
            {
                string cmdfmt = string.Empty;
                if (model.OCNumber == 1)
                {
                    cmdfmt = "GV[{0}]";
                }
                else
                {
                    cmdfmt = "GW[{0}]";
                }
                cmd = String.Format(cmdfmt, indx);
            }
            return cmd;
        }

        /// <summary>
        /// Save run mode value to be passed in operand 1 of the ORM command.
        /// </summary>
        public static int GetRunModeValue(OutputCompareModel model1, OutputCompareModel model2)
        {
            int val = 0;

            // Compute OCRM value:
            // Output Compare1:
            if (model1.Mode == OutputCompareMode.StartPositionDelta)
            {
                // Output compare 1 uses bits 0-1 with codes 1, 2 or 3. Any other mode leaves them
                // 0.
                val |= 1;
            }
            else if (model1.Mode == OutputCompareMode.TablePositionTime)
            {
                val |= 2;
            }
            else if (model1.Mode == OutputCompareMode.TablePosOnPosOff)
            {
                val |= 3;
            }

            // Output Compare2:
            if (model2.Mode == OutputCompareMode.StartPositionDelta)
            {
                // Output compare 2 uses bits 2-3 with the same codes shifted left by two. For
                // example, model1 TablePositionTime and model2 StartPositionDelta give 2 | 4 = 6.
                // Both models must be non-null.
                val |= 4;
            }
            else if (model2.Mode == OutputCompareMode.TablePositionTime)
            {
                val |= 8;
            }
            else if (model2.Mode == OutputCompareMode.TablePosOnPosOff)
            {
                val |= 0xC;
            }
            return val;
        }

        /// <summary>
        /// Locally save to the model the virtual array item proper based on model configuration.
        /// </summary>
        public static bool SetVirtualArrayValue(OutputCompareModel model, string name, int indx, int val)
        {
            bool setOK = false;
            int mindx = -1;
            try
            {
                if (model != null)
                {
                    if (model.Mode == OutputCompareMode.TablePositionTime)
                    {
                        // In this mode each table item takes one slot starting at TableFirstIndex.
                        // Indices outside the table leave the model unchanged and return false.
                        mindx = indx - model.TableFirstIndex;
                        if (mindx >= 0 && mindx < model.TableItems.Count)
                        {
                            // GV order: P1 (pos), T1 (time), P2 (pos), T2(time)...
                            model.TableItems[mindx].Pos1 = val;
                            setOK = true;
                        }
                    }
                    else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
                    {
                        // GV order is: P1on, P1off, P2on, P2off, .....
                        // model order: P1on, P2on,.... Soo indx/2
                        mindx = (indx - model.TableFirstIndex) / 2;
                        if (indx >= model.TableFirstIndex && mindx < model.TableItems.Count)
                        {
                            // An even offset from TableFirstIndex is the on position and an odd
                            // offset is the off position.
                            if ((mindx * 2) + model.TableFirstIndex == indx)
                            {
                                // P1 on:
                                model.TableItems[mindx].Pos1 = val;
                            }
                            else
                            {
                                // P2 off:
                                model.TableItems[mindx].Pos2 = val;
                            }
                            setOK = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged only at debug level and reported through the false return
                // value.
                log.DebugFormat("Fail to set value to {0}[{1}]\n{2}", name, indx, ex.ToString());
            }
            return setOK;
        }
    }
}
