/*
 * Computes a cogging compensation table from recordings of a motor moved in both directions, and
 * sends it to the drive. Callers fill the four public recording arrays: field angle and current
 * command for each direction. CalculateCoggingTableData bins them into 512 angle bins, averages
 * the two directions, removes the mean, fills empty bins by interpolation and smooths the result
 * into CoggingSmooth. SendNTArray then compresses CoggingSmooth to 256 points and writes them as
 * NT entries. ProcessVerificationData repeats the binning without smoothing into VerifyDisplay.
 * Setting AccDec, Movement or MoveTime recomputes Velocity in position mode. InitParamsBackup,
 * InitParams and RestoreBackupParams save, send and restore the drive's SP, AC and DC.
 */
#region Using Directives

using SyreLio.ApplicationTools.Model.Properties;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion //Using Directives

namespace SyreLio.ApplicationTools.Model.CoggingCompensation
{
    /// <summary>
    /// Loop model whose TargetModel setter also retargets the two profile parameter containers.
    /// </summary>
    public class CoggingModel : BaseLoopModel
    {
        #region Consts

        /// <summary>
        /// Number of angle bins for a full 360-degree field angle. Recorded angles are truncated to
        /// int and used directly as indices 0..511. The tables are built at this size and halved to
        /// 256 points for display and for the drive.
        /// </summary>
        public const Int32 Def360Degree = 512;
        /// <summary>
        /// Furthest distance, in bins, searched on each side for a measured neighbour when filling
        /// a gap. d runs from 1 to 19, so a gap wider than that on either side fails.
        /// </summary>
        private const Int32 MaxPhaseDeltaInterpolation = 20;
        /// <summary>
        /// Half-width of the circular moving average: each smoothed bin averages 2*6+1 = 13 bins.
        /// </summary>
        private const Int32 AverageWindow = 6;

        /// <summary>
        /// Max number of NTCMD points that can be collected
        /// </summary>
        public const Int32 ExperimentCapacity = 8000;
        #endregion

        #region Fields

        /// <summary>
        /// List of the field angles in the postitive phase
        /// </summary>
        public double[] FieldAnglePositiveMoveData;

        /// <summary>
        /// List of the field angles in the negative phase
        /// </summary>
        public Double[] FieldAngleNegativeMoveData;

        /// <summary>
        /// List of the NTCMD in the postitive phase
        /// </summary>
        public double[] CurrentCommandPositiveMoveData;

        /// <summary>
        /// List of the NTCMD in the negative phase
        /// </summary>
        public double[] CurrentCommandNegativeMoveData;

        /// <summary>
        /// Mean value of the postitive and negative phase
        /// </summary>
        public Double[] CoggingTable;

        /// <summary>
        /// Smoothed version of the calculated cogging table
        /// </summary>
        public Double[] CoggingSmooth;

        /// <summary>
        /// The smoothed cogging table compressed to 256 points
        /// To be sent to the drive to compensate for the cogging
        /// </summary>
        public Double[] CoggingDisplay;

        /// <summary>
        /// Mean value of the postitive and negative phase compressed to 256 points, to verify the cogging has been performed
        /// </summary>
        public Double[] VerifyDisplay;

        /// <summary>
        /// Indicates whether the model's tunings should be applied or was just tested (for siggenerator inside control loops for example)
        /// </summary>
        private Boolean _isTestOnly;

        /// <summary>
        /// Indicates whether the recording was uploaded already
        /// </summary>
        private Boolean _isRecordingUploaded;

        /// <summary>
        /// Profile speed
        /// </summary>
        private Int32 _velocity;
        /// <summary>
        /// Profile acceleration
        /// </summary>
        private Int32 _accDec;
        /// <summary>
        /// Profile movement
        /// </summary>
        private Int32 _movement;
        /// <summary>
        /// Profile movement time
        /// </summary>
        private Double _moveTime;
        #endregion

        #region Constructor

        /// <summary>
        /// CoggingModel Default c'tor
        /// </summary>
        public CoggingModel()
        {
            //default values
            MoveTime = 5;
            Movement = 10000; //positive
            // Setting AccDec last triggers the first real velocity computation. Earlier setters
            // ran UpdateVelocity with AccDec still 0, which failed the check and left Velocity at
            // 0. Here t=5, x=10000 and a=10000000, so 4x/t² = 1600 is below a. Velocity becomes
            // ceil((5e7 - sqrt(2.5e15 - 4e11))/2) = ceil(2000.08) = 2001.
            AccDec = 10000000;//10M
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reference to the drive, for which tunings are being made
        /// </summary>
        public override SingleAxisTargetModel TargetModel
        {
            get
            {
                return _targetModel;
            }

            set
            {
                // The containers are given _targetModel after the base setter runs, so profile
                // reads and writes go to the same drive as this model.
                base.TargetModel = value;

                ProfileParams.Target = _targetModel;
                ProfileParamsBackup.Target = _targetModel;
            }
        }

        /// <summary>
        /// Position mode by default
        /// Used by the CoggingPageViewModel in order to handle the creation of the GUI
        /// </summary>
        private bool _isPositionMode = true;
        /// <summary>
        /// Position mode includes SP in the profile, derives Velocity and uses the position-loop
        /// sample time. Current mode leaves SP out, never recomputes Velocity and uses the
        /// current-loop sample time.
        /// </summary>
        public bool IsPositionMode
        {
            get { return _isPositionMode; }
            set { _isPositionMode = value; }
        }

        /// <summary>
        /// Indicates whether the model's tunings should be applied or was just tested (for siggenerator inside control loops for example)
        /// </summary>
        public Boolean IsTestOnly
        {
            get
            {
                return _isTestOnly;
            }
            set
            {
                _isTestOnly = value;
            }
        }

        /// <summary>
        /// Indicates whether the recording was uploaded already
        /// </summary>
        public Boolean IsRecordingUploaded
        {
            get
            {
                return _isRecordingUploaded;
            }
            set
            {
                _isRecordingUploaded = value;
            }
        }

        
        /// <summary>
        /// Points to remove from the recording (transient start and end)
        /// </summary>
        public Int32 PointsToRemove
        {
            get
            {
                double v = Velocity;
                double acc = AccDec;
                double time = MoveTime;
                // Samples trimmed from each end of a recording. The fraction of the move spent
                // accelerating, v/(a*t), is scaled to the 8000-point capacity, rounded up, and 50
                // is added. With the defaults, 2001/(1e7*5)*8000 = 0.32 rounds up to 1, so 51
                // points are dropped at each end.
                return (Int32)(Math.Ceiling((double)ExperimentCapacity * (v / (acc * time))) + 50);
            }
        }

        /// <summary>
        /// Profile speed
        /// </summary>
        public Int32 Velocity
        {
            get { return _velocity; }
            set
            {
                _velocity = value;
            }
        }

        /// <summary>
        /// Profile acceleration
        /// </summary>
        public Int32 AccDec
        {
            get { return _accDec; }
            set
            {
                _accDec = value;
                // AccDec, Movement and MoveTime each recompute Velocity after storing, so they can
                // be set in any order and Velocity follows the latest values.
                UpdateVelocity();
            }
        }

        /// <summary>
        /// Profile movement
        /// </summary>
        public Int32 Movement
        {
            get { return _movement; }
            set 
            {
                _movement = value;
                UpdateVelocity();
            }
        }
        /// <summary>
        /// Profile movement time
        /// </summary>
        public Double MoveTime
        {
            get { return _moveTime; }
            set
            {
                _moveTime = value;
                UpdateVelocity();
            }
        }
        #endregion

        /// <summary>
        /// Containg profile parameters
        /// </summary>
        protected CommandsContainer ProfileParams = new CommandsContainer();

        /// <summary>
        /// Containg profile parameters
        /// </summary>
        protected CommandsContainer ProfileParamsBackup = new CommandsContainer();

        #region Calculation

        /// <summary>
        /// For a move with equal acceleration and deceleration, distance is x = v*(t - v/a). The
        /// method takes the smaller root, v = (t*a - sqrt(t²a² - 4xa))/2. The guard a &gt; 4x/t²
        /// keeps the square root real and excludes t &lt;= 0. When the guard fails, or outside
        /// position mode, Velocity keeps its previous value.
        /// </summary>
        private void UpdateVelocity()
        {
            if (!IsPositionMode)
            {
                return;
            }
            double t = MoveTime;
            // Speed does not depend on direction, so a negative Movement uses its magnitude.
            double x = Math.Abs((double)Movement);
            double a = AccDec;
            if ((t > 0) && (a > (4 * x / (t * t))))
            {
                Velocity = (Int32)Math.Ceiling(Math.Abs((t * a - Math.Sqrt(t * t * a * a - 4 * x * a)) / 2));
            }
        }

        /// <summary>
        /// Gets the Sample time
        /// </summary>
        /// <returns> Time in ms</returns>
        public override int GetTimeStep()
        {
            // Position mode uses the position loop's sample time, otherwise the current loop's,
            // both for the current target.
            return TunerParamsModel.GetSampleTime(IsPositionMode? Tuner.Model.Loop.Position : Tuner.Model.Loop.Current, _targetModel);
        }

        /// <summary>
        /// Prepares the backup container with SP (position mode only), AC and DC, then reads their
        /// present values from the drive so RestoreBackupParams can send them back. The &amp;&amp;
        /// chain stops creating entries after the first failure. A failed read returns false
        /// regardless of res.
        /// </summary>
        public bool InitParamsBackup()
        {
            Boolean res = true;
            if (IsPositionMode)
            {
                res = res && ProfileParamsBackup.CreateWithDefaultValue("SP");
            }
            res = res && ProfileParamsBackup.CreateWithDefaultValue("AC");
            res = res && ProfileParamsBackup.CreateWithDefaultValue("DC");

            if (!ProfileParamsBackup.ReadAllFromDrive(true))
            {
                return false;
            }
            return res;
        }

        public bool RestoreBackupParams()
        {
            // Sends every backed-up value back; it relies on InitParamsBackup having read them.
            return ProfileParamsBackup.SendAllParametersToDrive(true);
        }

        /// <summary>
        /// Sends the profile parameters (speed, acceleration and deceleration) to the drive
        /// </summary>
        /// <returns>true if all parameters were sent</returns>
        public bool InitParams()
        {
            // SP is sent only in position mode, and AC and DC both take AccDec. Calling
            // InitParamsBackup before this keeps the drive's earlier values available for
            // RestoreBackupParams.
            if (IsPositionMode)
            {
                ProfileParams.UpdateParamWithNumber("SP", Velocity);
            }
            ProfileParams.UpdateParamWithNumber("AC", AccDec);
            ProfileParams.UpdateParamWithNumber("DC", AccDec);
            if (!ProfileParams.SendAllParametersToDrive(true))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the compensation table from the four recording arrays. It returns false when
        /// binning, gap filling or smoothing fails; those failures show their error before
        /// returning, except for invalid arrays.
        /// </summary>
        public bool CalculateCoggingTableData()
            {
                double[] coggingNegative = new double[Def360Degree];
                double[] coggingPositive = new double[Def360Degree];
                int[] negPhaseCount = new int[Def360Degree];
                int[] posPhaseCount = new int[Def360Degree];

                if (!CalculateTable(coggingNegative, coggingPositive, negPhaseCount, posPhaseCount))
                {
                    return false;
                }

                CoggingTable = new double[Def360Degree];


                for (int i = 0; i < Def360Degree; i++)
                {
                    // Each bin becomes the mean of the negative- and positive-move commands at
                    // that angle; for example, -0.2 and 0.6 give 0.2.
                    CoggingTable[i] = ((coggingNegative[i] + coggingPositive[i])) / 2;
                }

                // Subtracting the table mean leaves a zero-mean table; for example, bins 1 and 3
                // with mean 2 become -1 and 1.
                double avgCommandValue = CoggingTable.Average();
                for (int i = 0; i < Def360Degree; i++)
                {
                    CoggingTable[i] -= avgCommandValue;
                }

                // Smoothing writes CoggingSmooth, which SendNTArray reads later; CoggingTable
                // itself stays unsmoothed.
                if (!SmoothCoggingTable())
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "CoggingSmooth");
                    return false;
                }

                return true;
            }

        /// <summary>
        /// Runs the same binning, averaging and mean removal on the current recording arrays, skips
        /// smoothing, and halves the 512 bins to 256 in VerifyDisplay. It overwrites CoggingTable,
        /// while CoggingSmooth from an earlier calculation is left as it was.
        /// </summary>
        public bool ProcessVerificationData()
        {
            double[] coggingNegative = new double[Def360Degree];
            double[] coggingPositive = new double[Def360Degree];
            int[] negPhaseCount = new int[Def360Degree];
            int[] posPhaseCount = new int[Def360Degree];

            if (!CalculateTable(coggingNegative, coggingPositive, negPhaseCount, posPhaseCount))
            {
                return false;
            }

            CoggingTable = new double[Def360Degree];


            for (int i = 0; i < Def360Degree; i++)
            {
                CoggingTable[i] = ((coggingNegative[i] + coggingPositive[i])) / 2;
            }

            double avgCommandValue = CoggingTable.Average();
            for (int i = 0; i < Def360Degree; i++)
            {
                CoggingTable[i] -= avgCommandValue;
            }

            VerifyDisplay = new double[256];
            for (int i = 0; i < 256; i++)
            {
                // Output point i is the mean of bins 2i and 2i+1; for example, VerifyDisplay[3]
                // averages bins 6 and 7.
                VerifyDisplay[i] = (CoggingTable[2 * i] + CoggingTable[2 * i + 1]) / 2;
            }
            return true;
        }

        /// <summary>
        /// Adds each direction's current commands into the bin given by the truncated field angle,
        /// then divides by the per-bin count to get a mean command per bin. The caller's arrays
        /// must be zeroed and 512 long. The counts stay in the passed arrays so FillMissingAngles
        /// can tell measured bins from empty ones.
        /// </summary>
        private bool CalculateTable(double[] negativeCogging, double[] positiveCogging, int[] negPhaseCount, int[] posPhaseCount)
        {
            // All four arrays must exist and share one length; otherwise the method returns false
            // without showing an error.
            if (FieldAngleNegativeMoveData == null || FieldAnglePositiveMoveData == null || CurrentCommandNegativeMoveData == null || CurrentCommandPositiveMoveData == null ||
                FieldAngleNegativeMoveData.Length != CurrentCommandNegativeMoveData.Length || FieldAnglePositiveMoveData.Length != CurrentCommandPositiveMoveData.Length ||
                FieldAngleNegativeMoveData.Length != FieldAnglePositiveMoveData.Length)
            {
                return false;
            }

            // PointsToRemove samples are skipped at both ends. If the recording is shorter than
            // twice that, no sample is binned, every bin stays empty and gap filling fails with
            // CoggingMissingAngles.
            int count = FieldAngleNegativeMoveData.Length - PointsToRemove;
            for (int i = PointsToRemove; i < count; i++)
            {
                // A truncated angle outside 0..511 makes this array indexing throw.
                negativeCogging[(int)FieldAngleNegativeMoveData[i]] += CurrentCommandNegativeMoveData[i];
                positiveCogging[(int)FieldAnglePositiveMoveData[i]] += CurrentCommandPositiveMoveData[i];
                ++negPhaseCount[(int)FieldAngleNegativeMoveData[i]];
                ++posPhaseCount[(int)FieldAnglePositiveMoveData[i]];
            }

            bool missingNegative = false;
            bool missingPositive = false;
            for (int i = 0; i < Def360Degree; i++)
            {
                if (negPhaseCount[i] > 0)
                {
                    negativeCogging[i] /= negPhaseCount[i];
                }
                else
                {
                    missingNegative = true;
                }

                if (posPhaseCount[i] > 0)
                {
                    positiveCogging[i] /= posPhaseCount[i];
                }
                else
                {
                    missingPositive = true;
                }
            }

            // Gaps are filled only when some bin was empty. A gap that cannot be bridged shows
            // CoggingMissingAngles and stops the calculation.
            if (missingNegative && (!FillMissingAngles(negPhaseCount, negativeCogging)))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "CoggingMissingAngles");
                return false;
            }

            if (missingPositive && (!FillMissingAngles(posPhaseCount, positiveCogging)))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "CoggingMissingAngles");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Linearly interpolates each empty bin from its nearest measured neighbours within 19 bins
        /// on each side, wrapping around the 512-bin circle. Filled bins get count -1; later
        /// iterations neither refill them nor use them as anchors, since only counts above 0
        /// qualify. Example: with bins 4-6 empty and bins 3 and 7 measured, i=4 finds neighbours 3
        /// and 7, and bins 4, 5 and 6 get c3 + (p-3)/4*(c7-c3).
        /// </summary>
        private bool FillMissingAngles(int[] phaseCount, double[] cogging)
        {
            // Interpolate missing angles (due to overlapping of angle range because of stiction in the motor)
            for (int i = 0; i < Def360Degree; i++)
            {
                if (phaseCount[i] == 0)
                {
                    bool foundLower = false;
                    bool foundHigher = false;
                    int lowerPhase = 0, higherPhase = 0;
                    double lowerCogging = 0, higherCogging = 0;
                    for (int d = 1; d < MaxPhaseDeltaInterpolation; d++)
                    {
                        int lower = i - d, higher = i + d;
                        if (lower < 0)
                        {
                            lower += Def360Degree;
                        }
                        if (higher >= Def360Degree)
                        {
                            higher -= Def360Degree;
                        }
                        if (!foundLower && (phaseCount[lower] > 0))
                        {
                            // The unwrapped index is kept, so i-d may be negative and i+d may
                            // exceed 511. This keeps the interpolation fraction linear across the
                            // wrap; for example, i=0 with bin 511 measured gives lowerPhase -1.
                            lowerPhase = i - d;
                            lowerCogging = cogging[lower];
                            foundLower = true;
                        }
                        if (!foundHigher && (phaseCount[higher] > 0))
                        {
                            higherPhase = i + d;
                            higherCogging = cogging[higher];
                            foundHigher = true;
                        }
                        if (foundLower && foundHigher)
                        {
                            break;
                        }
                    }

                    if (foundLower && foundHigher)
                    {
                        for (int p = lowerPhase + 1; p < higherPhase; p++)
                        {
                            // Folds the unwrapped position back into 0..511 before writing.
                            int pp = p < 0 ? p + Def360Degree : (p >= Def360Degree ? p - Def360Degree : p);
                            phaseCount[pp] = -1;
                            cogging[pp] = lowerCogging + (double)(p - lowerPhase) / (higherPhase - lowerPhase) * (higherCogging - lowerCogging);
                        }
                    }
                    else
                    {
                        // A missing neighbour on either side within range makes the whole fill
                        // fail.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Circular moving average of CoggingTable into CoggingSmooth. Each bin averages itself and
        /// 6 neighbours on each side, wrapping at the ends, so bin 0 averages bins 506..511 and
        /// 0..6.
        /// </summary>
        private bool SmoothCoggingTable()
        {
            CoggingSmooth = new double[Def360Degree];

            for (int i = 0; i < Def360Degree; i++)
            {
                double sum = 0;
                for (int j = -AverageWindow; j <= AverageWindow; j++)
                {
                    int phase = i + j;
                    phase = (phase < 0 ? (phase + Def360Degree) : (phase >= Def360Degree ? phase - Def360Degree : phase));

                    sum += CoggingTable[phase];
                }
                CoggingSmooth[i] = sum / (2 * AverageWindow + 1);
            }

            return true;
        }
        #endregion

        #region Communication

            /// <summary>
            /// Compresses CoggingSmooth to 256 points in CoggingDisplay and sends each point to the
            /// drive as NT[1]..NT[256]. CalculateCoggingTableData must have run first. Sending
            /// stops at the first rejected command and shows the drive's error; entries already
            /// sent stay on the drive.
            /// </summary>
            public bool SendNTArray()
            {
                int numberOfDisplayPoints = 256;
                CoggingDisplay = new double[numberOfDisplayPoints];

                for (int i = 0; i < numberOfDisplayPoints; i++)            {
                    // NT entries are numbered from 1, so display point i goes to NT[i+1].
                    string tableCommandName = string.Format("NT[{0}]", i+1);
                    CoggingDisplay[i] = (CoggingSmooth[2 * i] + CoggingSmooth[2 * i + 1]) / 2 ;
                    // Scales the value by MotorData.Tcmd2Bits and rounds it to 5 decimal places
                    // before StringHelper.ToString formats it into the command.
                    double cmd = Math.Round(MotorData.Tcmd2Bits * CoggingDisplay[i], 5);

                    string respStr;
                    DeviceErrorMessage errorMessage;
                    if (!_targetModel.SendCommandCheckErr(string.Format("{0}={1}", tableCommandName, StringHelper.ToString(cmd)),
                        out respStr, out errorMessage, 500))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                        return false;
                    }
                }

                return true;
            }

        #endregion
    }
}
