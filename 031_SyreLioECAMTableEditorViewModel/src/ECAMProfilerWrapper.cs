using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Data;
using Common.Logging;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;

namespace SyreLio.ECAMTableEditor.ViewModel
{
    /// <summary>
    /// ECAM Profiler wrapper
    /// uses ECAMProfiler dll functions: RunAlgorithm
    /// </summary>
    public class ECAMProfilerWrapper
    {
        #region Constants

        /// <summary>
        /// The dll file name
        /// </summary>
        private const string DllFileName = "ECAMProfiler.dll";

        /// <summary>
        /// Number of points in each of the five output channels; the native output buffer holds
        /// five such blocks back to back.
        /// </summary>
        public const int _Max_Points = 100000;

        #endregion Constants

        /// <summary>
        /// Gets the MasterPositions, SlavePositions, OriginalPoints and pitch by input data
        /// </summary>
        /// <param name="table">The ECAM table. </param>
        /// <param name="masterSpeed">The master speed.</param>
        /// <param name="masterPositions">The master positions.</param>
        /// <param name="slavePositions">The slave positions.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="acceleration">The acceleration.</param>
        /// <param name="jerk">The jerk.</param>
        /// <param name="masterOffset">The master offset.</param>
        /// <param name="slaveScale">The slave scale.</param>
        /// <returns>True if succeeded</returns>
        public static bool RunAlgorithmCustomPitch(ECAMTableModel table, double masterSpeed, out List<double> masterPositions, out List<double> slavePositions, out List<double> velocity, out List<double> acceleration, out List<double> jerk, double masterOffset = 0, double slaveScale = 1)
        {
            // A pitch of -1 makes each row use its own phase pitch. Master scale is fixed at 1 and
            // slave offset at 0.
            return RunAlgorithmFixedPitch(table, masterSpeed, -1, true, out masterPositions, out slavePositions, out velocity, out acceleration, out jerk, 1, slaveScale, masterOffset, 0);
        }
        /// <summary>
        /// Gets the MasterPositions, SlavePositions, OriginalPoints and pitch by input data.
        /// </summary>
        /// <param name="table">The ECAM table. </param>
        /// <param name="masterSpeed">The master speed.</param>
        /// <param name="returnSize">Size of the returning arrays.</param>
        /// <param name="masterPositions">The master positions.</param>
        /// <param name="slavePositions">The slave positions.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="acceleration">The acceleration.</param>
        /// <param name="jerk">The jerk.</param>
        /// <param name="masterScale">The master scale.</param>
        /// <param name="slaveScale">The slave scale.</param>
        /// <param name="masterOffset">The master offset..</param>
        /// <param name="slaveOffset">The slave offset..</param>
        /// <returns>True if succeeded</returns>
        public static bool RunAlgorithmFixedSize(ECAMTableModel table, double masterSpeed, int returnSize, out List<double> masterPositions, out List<double> slavePositions, out List<double> velocity, out List<double> acceleration, out List<double> jerk, double masterScale = 1, double slaveScale = 1, double masterOffset = 0, double slaveOffset = 0)
        {
            if (table == null || table.DataModel == null)
            {
                log.Error("RunAlgorithmFixedSize wrong arguments");
                masterPositions = slavePositions = velocity = acceleration = null;
                jerk = null;
                return false;
            }

            if (table.DataModel.TableRows.Count < 2)
            {
                log.Debug("RunAlgorithmFixedSize number of points < 2");
                masterPositions = slavePositions = velocity = acceleration = null;
                jerk = null;
                return false;
            }

            var masterSize = table.DataModel.TableRows.Last().MasterPos - table.DataModel.TableRows.First().MasterPos;
            // Pitch is the master span per returned point, rounded up. For example, a span of 1000
            // at scale 1 with returnSize 300 gives 1000/300 = 3.33, rounded up to 4. A returnSize
            // of 0 divides by zero.
            var pitch = (int)Math.Abs(Math.Ceiling(masterSize * masterScale / returnSize));
            return RunAlgorithmFixedPitch(table, masterSpeed, pitch, true, out masterPositions, out slavePositions, out velocity, out acceleration, out jerk, masterScale, slaveScale, masterOffset, slaveOffset);
        }

        /// <summary>
        /// Gets the MasterPositions, SlavePositions, OriginalPoints by input data.
        /// </summary>
        /// <param name="table">The ECAM table.</param>
        /// <param name="masterSpeed">The master speed.</param>
        /// <param name="pitch">The pitch .</param>
        /// <param name="plotOriginalPoints">if set to <c>true</c> [plot original points].</param>
        /// <param name="masterPositions">The master positions.</param>
        /// <param name="slavePositions">The slave positions.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="acceleration">The acceleration.</param>
        /// <param name="jerk">The jerk.</param>
        /// <param name="masterScale">The master scale.</param>
        /// <param name="slaveScale">The slave scale.</param>
        /// <param name="masterOffset">The master offset.</param>
        /// <param name="slaveOffset">The slave offset.</param>
        /// <returns>True if succeeded</returns>
        public static bool RunAlgorithmFixedPitch(ECAMTableModel table, double masterSpeed, int pitch, bool plotOriginalPoints, out List<double> masterPositions, out List<double> slavePositions, out List<double> velocity, out List<double> acceleration, out List<double> jerk, double masterScale = 1, double slaveScale = 1, double masterOffset = 0, double slaveOffset = 0)
        {
            // This method does not check table or DataModel for null, so callers must pass a valid
            // table.
            var thirdPointNeeded = false;
            if (table.DataModel.TableRows.Count < 3)
            {
                if (table.DataModel.TableRows.Count < 2)
                {
                    masterPositions = slavePositions = velocity = acceleration = null;
                    jerk = null;
                    return false;
                }
                // A two-point table gets a synthetic third point, which is dropped from the
                // results again below.
                thirdPointNeeded = true;
            }

            var tableSize = thirdPointNeeded ? table.DataModel.TableRows.Count() + 1 : table.DataModel.TableRows.Count();
            int returningSize = 0;
            // Each row takes 32 bytes in the native record layout.
            var bytes = new byte[32 * tableSize];
            ConvertTableToByteArray(table.DataModel, ref bytes, masterScale, slaveScale, masterOffset, slaveOffset, pitch);

            if (thirdPointNeeded)
            {
                // Must follow the conversion, because it writes into the slot right after the last
                // real row.
                AddThirdPointToTable(table.DataModel, ref bytes);
            }


            // Fixed buffer of five blocks of _Max_Points values: master, slave, velocity,
            // acceleration, jerk.
            var returnValue = new double[5*_Max_Points];
            try
            {
                log.Debug("start ECAM  profiler");
                // The native flag is inverted: 0 means plot the original points and 1 means do
                // not.
                returningSize = RunAlgorithm(bytes, returnValue, tableSize, masterSpeed, plotOriginalPoints ? 0 : 1);
                log.Debug($"Done ECAM  profiler. Number of points = {returningSize}");

                // A count of zero or less is treated as failure, and the outputs are set to null.
                if (returningSize <= 0)
                {
                    log.Error("ECAM algorithm failed to run");
                    masterPositions = slavePositions = velocity = acceleration = null;
                    jerk = null;
                    return false;
                }
            }
            catch(Exception ex)
            {
                log.Error("ECAM algorithm failed to run exception = " + ex);
                masterPositions = slavePositions = velocity = acceleration = null;
                jerk = null;
                return false;
            }

            // Leaves out the synthetic third point added for two-row tables.
            int lastPointOnTable = thirdPointNeeded ? returningSize - 1 : returningSize;
            masterPositions = returnValue.Take(lastPointOnTable).ToList();
            // Each channel starts at a multiple of _Max_Points in the flat buffer.
            slavePositions = returnValue.Skip(_Max_Points).Take(lastPointOnTable).ToList();
            velocity = returnValue.Skip(2 * _Max_Points).Take(lastPointOnTable).ToList();
            acceleration = returnValue.Skip(3 * _Max_Points).Take(lastPointOnTable).ToList();
            jerk = returnValue.Skip(4 * _Max_Points).Take(lastPointOnTable).ToList();

            return true;
        }

        #region DLLImports

        /// <summary>
        /// Runs the ECAM algorithm.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="output">The output.</param>
        /// <param name="numberOfPoints">The number of points.</param>
        /// <param name="masterSpeed">The master speed.</param>
        /// <param name="fixedPitch">The fixed pitch.</param>
        /// <returns></returns>
        [DllImport(DllFileName, EntryPoint = "RunAlgorithm", CallingConvention = CallingConvention.Cdecl)]
        private static extern int RunAlgorithm(
             Byte[] table,
            double[] output,
            int numberOfPoints,
            double masterSpeed,
            int fixedPitch);

        #endregion DLLImports

        /// <summary>
        /// Converts the table to byte array.
        /// </summary>
        /// <param name="table">The ECAM Table.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="masterScale">The master scale.</param>
        /// <param name="slaveScale">The slave scale.</param>
        /// <param name="masterOffset">The master offset.</param>
        /// <param name="slaveOffset">The slave offset.</param>
        /// <param name="pitch">The pitch.</param>
        private static void ConvertTableToByteArray(IECAMDataModel table, ref byte[] bytes, double masterScale, double slaveScale, double masterOffset, double slaveOffset, int pitch = -1)
        {
            // Rows that fail a type check are skipped, and their 32-byte slot stays zero-filled.
            var length = table.TableRows.Count();
            for (var i = 0; i < length; i++)
            {
                GMASECAMTableRowModel gmasRow = table.TableRows[i] as GMASECAMTableRowModel;
                if(gmasRow == null)
                {
                    log.Error("row is not GMASECAMTableRowModel");
                    continue;
                }

                double mpos;
                double spos;
                // A pitch below 1 means use the row's own phase pitch, which requires the row to
                // also be a drive row.
                int phasePitch = pitch;
                if (phasePitch < 1)
                {
                    DriveECAMTableRowModel driveRow = table.TableRows[i] as DriveECAMTableRowModel;
                    if (driveRow == null)
                    {
                        log.Error("row is not DriveECAMTableRowModel");
                        continue;
                    }
                    phasePitch = (int)driveRow.PhasePitch;
                }
                // The exact default values keep the original position without a floating-point
                // round trip.
                if (masterScale == 1 && masterOffset == 0)
                {
                    mpos = gmasRow.MasterPos.Position;
                }
                else
                {
                    // The master offset is added before scaling, while the slave below is scaled
                    // before the offset is added.
                    mpos = ((double)gmasRow.MasterPos.Position + masterOffset) * masterScale;
                }

                if (slaveScale == 1 && slaveOffset == 0)
                {
                    spos = gmasRow.SlavePos;
                }
                else
                {
                    spos = gmasRow.SlavePos * slaveScale + slaveOffset;
                }

                // Record layout: master double at 0, slave double at 8, curve style int at 16,
                // four zero pad bytes at 20, pitch double at 24.
                int offset = i * 32;

                // BitConverter uses the machine byte order, which must match what the native
                // library reads.
                var number = BitConverter.GetBytes(mpos);
                bytes[offset] = number[0];
                bytes[1 + offset] = number[1];
                bytes[2 + offset] = number[2];
                bytes[3 + offset] = number[3];
                bytes[4 + offset] = number[4];
                bytes[5 + offset] = number[5];
                bytes[6 + offset] = number[6];
                bytes[7 + offset] = number[7];


                number = BitConverter.GetBytes(spos);
                bytes[8 + offset] = number[0];
                bytes[9 + offset] = number[1];
                bytes[10 + offset] = number[2];
                bytes[11 + offset] = number[3];
                bytes[12 + offset] = number[4];
                bytes[13 + offset] = number[5];
                bytes[14 + offset] = number[6];
                bytes[15 + offset] = number[7];

                number = BitConverter.GetBytes((int)(gmasRow.CurveStyle));
                bytes[16 + offset] = number[0];
                bytes[17 + offset] = number[1];
                bytes[18 + offset] = number[2];
                bytes[19 + offset] = number[3];

                // Padding keeps the pitch double aligned to 8 bytes.
                bytes[20 + offset] = 0;
                bytes[21 + offset] = 0;
                bytes[22 + offset] = 0;
                bytes[23 + offset] = 0;

                number = BitConverter.GetBytes((double)phasePitch);
                bytes[24 + offset] = number[0];
                bytes[25 + offset] = number[1];
                bytes[26 + offset] = number[2];
                bytes[27 + offset] = number[3];
                bytes[28 + offset] = number[4];
                bytes[29 + offset] = number[5];
                bytes[30 + offset] = number[6];
                bytes[31 + offset] = number[7];
            }
        }

        /// <summary>
        /// Adds the third point to the ECAM Table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="bytes">The bytes.</param>
        private static void AddThirdPointToTable(IECAMDataModel table, ref byte[] bytes)
        {
            int offset = table.TableRows.Count() * 32;
            // The third point is 1 master unit past the last row and holds the slave at its last
            // value. Both are read from the last row as already scaled and offset.
            var number = BitConverter.GetBytes(BitConverter.ToDouble(bytes, offset - 32) + 1);
            bytes[offset] = number[0];
            bytes[1 + offset] = number[1];
            bytes[2 + offset] = number[2];
            bytes[3 + offset] = number[3];
            bytes[4 + offset] = number[4];
            bytes[5 + offset] = number[5];
            bytes[6 + offset] = number[6];
            bytes[7 + offset] = number[7];

            number = BitConverter.GetBytes(BitConverter.ToDouble(bytes, offset - 24));
            bytes[8 + offset] = number[0];
            bytes[9 + offset] = number[1];
            bytes[10 + offset] = number[2];
            bytes[11 + offset] = number[3];
            bytes[12 + offset] = number[4];
            bytes[13 + offset] = number[5];
            bytes[14 + offset] = number[6];
            bytes[15 + offset] = number[7];

            // Curve style 1 and pitch 1.0 are fixed values for the synthetic point.
            number = BitConverter.GetBytes(1);
            bytes[16 + offset] = number[0];
            bytes[17 + offset] = number[1];
            bytes[18 + offset] = number[2];
            bytes[19 + offset] = number[3];

            bytes[20 + offset] = 0;
            bytes[21 + offset] = 0;
            bytes[22 + offset] = 0;
            bytes[23 + offset] = 0;

            number = BitConverter.GetBytes(1.0);
            bytes[24 + offset] = number[0];
            bytes[25 + offset] = number[1];
            bytes[26 + offset] = number[2];
            bytes[27 + offset] = number[3];
            bytes[28 + offset] = number[4];
            bytes[29 + offset] = number[5];
            bytes[30 + offset] = number[6];
            bytes[31 + offset] = number[7];
        }

        /// <summary>Logger.</summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ECAMProfilerWrapper));
    }
}
