/*
 * Runs a drive's signal recorder over the drive's command channel, from setup through upload.
 * ConfigureRecording selects signals with RV entries, programs the trigger through one of two
 * hardware-specific builders, then sends RC, RG and RL and stores the trigger result in Condition.
 * StartRecording arms the recorder with RR=Condition, so it depends on a prior successful
 * ConfigureRecording. GetRecordingStatus decodes the SR reply, and UploadRecordingData reads RC
 * and RL back and pulls each signal with BH, as hex text or, on PlatDrive hardware, as checksummed
 * binary. The upload paths share the _GPoint write cursor and the _isStop flag that StopRecorder
 * sets, and they report progress through AcceptResultEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;

using DraleLix.Common.EASComponents.Recording;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.Drive.EASComponents.Utils;

namespace DraleLix.Drive.EASComponents.Recording
{
    /// <summary>
    /// Defines an object that handles recording in an GALLEREX for the Motion Portal
    /// </summary>
    public class DriveRecording : IDriveRecording
    {
        /// <summary>
        /// Backing delegate for AcceptResultEvent; the accessors replace it atomically, and the
        /// upload methods invoke it directly with a clamped percentage as the sender.
        /// </summary>
        private EventHandler _acceptResultEvent;
        /// <summary>
        /// Write cursor into the current signal's sample array, shared by FormDataArray and
        /// ConvertDataArrayToSamplesOnPlatinumDrive. It is reset to 0 before each signal, so
        /// chunked uploads append to the same array across several BH replies.
        /// </summary>
        private int _GPoint;
        /// <summary>
        /// Consulted only in UploadRecordingData, where it selects the CAN upload path when
        /// CommunicationInfo is null.
        /// </summary>
        private readonly bool _isFromCAN;

        /// <summary>
        /// Indicates that the recording upload has been stopped.
        /// </summary>
        public bool _isStop;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveRecording"/> class.
        /// </summary>
        /// <param name="communication">The communication instance</param>
        public DriveRecording(IDriveCommunication communication)
            :this(communication, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveRecording"/> class.
        /// </summary>
        /// <param name="communication">The communication instance</param>
        /// <param name="isFromCAN">Is the DriveRecording has been initialized for recording for CAN. Available only for premium.debug purposes</param>
        public DriveRecording(IDriveCommunication communication, bool isFromCAN)
        {
            Communication = communication;
            // Fixed at construction; there is no setter, so a separate instance is needed for a
            // different CAN choice.
            _isFromCAN = isFromCAN;
        }

        /// <summary>
        /// Gets or sets the communication instace of the drive.
        /// </summary>
        /// <value>The communication instance.</value>
        public IDriveCommunication Communication { get; set; }

        /// <summary>
        /// Trigger code produced by ConfigureRecording (0, 2 or 3) and sent as RR=Condition by
        /// StartRecording. Until ConfigureRecording runs it is 0, so StartRecording would then send
        /// RR=0.
        /// </summary>
        private int Condition { get; set; }

        /// <summary>
        /// Occurs when a Recording is finished and the data acceptence remain (UploadRecordingData)
        /// </summary>
        /// <remarks>
        /// A user which registers to this event is getting an event after every Recording is finished. 
        /// His message handler will get a parameter delegate parm indicate at what precent the movie is.
        /// NOTE! THIS EVENT IS CALLED (and captured) ONLY IF A TRIGGER IS WAS SET FOR THE RECORDING (setup.TriggerSetup not null).
        /// The DriveRecording assumes a user which didn't set a trigger would subscribe to RecordingFinished event of the recording instead (by calling GetRecordingStatus()).
        /// </remarks>
        public event EventHandler AcceptResultEvent
        {
            // Lock-free subscribe: it builds the combined delegate from a snapshot and installs it
            // only if the field still holds that snapshot. If another thread changed it in
            // between, CompareExchange returns the newer value and the loop retries against it, so
            // no concurrent subscription is lost.
            add
            {
                EventHandler current = _acceptResultEvent;
                EventHandler comparand;
                do
                {
                    comparand = current;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _acceptResultEvent, updated, comparand);
                }
                while ((object)current != (object)comparand);
            }
            // Mirror of add using Delegate.Remove; the same retry loop keeps a concurrent add or
            // remove from being overwritten.
            remove
            {
                EventHandler current = _acceptResultEvent;
                EventHandler comparand;
                do
                {
                    comparand = current;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _acceptResultEvent, updated, comparand);
                }
                while ((object)current != (object)comparand);
            }
        }

        /// <summary>
        /// Configures the specified recording setup for recording.
        /// </summary>
        /// <param name="setup">The recording setup.</param>
        /// <returns>
        /// <c>true</c> if the recording was configured; otherwise, <c>false</c>.
        /// </returns>
        public bool ConfigureRecording(RecordingSetup setup)
        {
            // The hardware type picks both whether the recorder is stopped first and which trigger
            // builder runs.
            bool isPlatinumDrive = (Communication.ProductInfo.HardwareType == DriveHardwareType.PlatDrive);

            string output;
            IDriveErrorObject error;

            // Non-PlatDrive recorders are halted with RR=0 before new RV and RP values are
            // written. SendRecorderCommand throws RecorderAPIException if the drive rejects it, so
            // a failure here aborts configuration before any signal is set.
            if (!isPlatinumDrive)
            {
                // Stop recording if exists a current work
                SendRecorderCommand("RR=0", out output, out error, 500);
            }

            // set the signals to be recorded
            //8 bits recording time resolution
            int rc = FormRc(setup);

            // Triggers are programmed after the RV entries and before RC, RG and RL. A 0 result
            // stops configuration, but the RV entries already written stay on the drive.
            Condition = isPlatinumDrive ? FormTriggerPlatDrive(setup) : FormTriggerNotPlatDrive(setup);
            // Returning false here leaves RC, RG and RL untouched; Condition stays 0, so a later
            // StartRecording would send RR=0.
            if (Condition == 0)
                return false;

            // Form Rc & Rg & Rl // Send command 
            string command = "RC=" + rc;
            // RC is the bitmask FormRc built, e.g. 7 for three accepted signals.
            // UploadRecordingData later reads it back to count the signals.
            SendRecorderCommand(command, out output, out error, 500);

            // The time resolution enum is sent as its unsigned numeric value.
            command = "RG=" + (uint)setup.TimeResolution;
            SendRecorderCommand(command, out output, out error, 500);

            // RL fixes the sample count per signal; UploadRecordingData reads it back to size each
            // signal's array.
            command = "RL=" + setup.RecordingLength;
            SendRecorderCommand(command, out output, out error, 500);

            return true;
        }


        /// <summary>
        /// Starts the recording. Assumes the recording signals has been assigned before.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the recording started successfully; otherwise, <c>false</c>.
        /// </returns>
        public bool StartRecording()
        {
            // Clears a stop left by an earlier StopRecorder, otherwise the next upload would
            // return at its first _isStop check.
            _isStop = false;
            string output;
            string command = "RR=" + Condition;

            IDriveErrorObject error;
            // Unlike the SendRecorderCommand calls, a rejected RR command is reported as false
            // rather than thrown.
            bool isOk = Communication.SendCommandAnalyzeError(command, out output, out error, 500);
            if (!isOk)
                return false;
            return true;
        }

        /// <summary>
        /// The method gets the current recording status.
        /// </summary>
        /// <returns>
        /// the recording status, lateb will be supplied when available.
        /// </returns>
        public RecordingStatus GetRecordingStatus()
        {
            string output;
            IDriveErrorObject error;
            // A rejected SR throws RecorderAPIException; a reply that is not a number is not an
            // error and decodes to ROff below.
            SendRecorderCommand("SR", out output, out error, 500);
            return GetRecordingStatus(output);
        }


        /// <summary>
        /// Uploads the recording data.
        /// </summary>
        /// <returns>
        /// The recording data.
        /// </returns>
        public DraleLix.Common.EASComponents.Recording.RecordingData UploadRecordingData()
        {
            // Its Data map is keyed by loop index 0..n-1, not by RC bit position.
            DraleLix.Common.EASComponents.Recording.RecordingData recordingData = new DraleLix.Common.EASComponents.Recording.RecordingData();

            string output;
            IDriveErrorObject error;

            // Get number of signalsUploadRecordingData
            SendRecorderCommand("RC", out output, out error, 2500);
            int configNum;
            // Replies are tried as decimal first and then as hex.
            if(DriveCommunication.TryParseInt32(output, out  configNum) == false)
            {
                DriveCommunication.TryParseHexInt32(output, out  configNum);
            }

            // RC is a mask of recorded signals, so its popcount is the signal count: RC=7 (binary
            // 111) gives 3 signals, uploaded as bits 1, 2 and 4.
            int numOfSignals = NumberOfSetBits(configNum);

            // Get len
            SendRecorderCommand("RL", out output, out error, 2500);
            // RL gives the samples per signal and sizes every signal array below.
            int length;
            if (DriveCommunication.TryParseInt32(output, out length) == false)
            {
                DriveCommunication.TryParseHexInt32(output, out length);
            }
            int len = length;

            // Give the data to the upper layer to present.
            for (int i = 0; i < numOfSignals; i++)
            {
                // Checked once per signal; a stop during upload discards all signals gathered so
                // far and returns null.
                if (_isStop == true)
                {
                    return null;
                }

                double[] signalArray = new double[len];
                // Each signal starts writing at index 0; the helpers advance _GPoint and stop
                // filling once it reaches len.
                _GPoint = 0;
                signalArray.Initialize();
                // CAN links, or a null CommunicationInfo on an instance built for CAN, take the
                // single-transfer CAN path; every other link uses the chunked upload.
                if (( Communication.CommunicationInfo == null && _isFromCAN == true)  || (Communication.CommunicationInfo.CommType == CommunicationType.CAN))
                {
                    UploadRecordingDataOnCAN(i, ref signalArray, numOfSignals);                    
                }
                else
                {
                    UploadRecordingData(i, ref signalArray, len, numOfSignals);
                }

                // Signal i is stored under key i and was requested with bit 1 << i, matching the
                // contiguous mask FormRc builds from bit 0.
                recordingData.Data.Add(i, signalArray);
            }

            return recordingData;
        }

        /// <summary>
        /// Stops the recorder.
        /// </summary>
        public void StopRecorder()
        {
            // The flag is raised before the command, so upload loops stop at their next check even
            // if RR=-1 then throws.
            _isStop = true;
            string output;
            IDriveErrorObject error;

            // for tcp :
            SendRecorderCommand("RR=-1", out output, out error, 2500);
        }        

        /// <summary>
        /// Parses the recording status.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private RecordingStatus GetRecordingStatus(string input)
        {
            // ROff is returned for a reply that parses neither as decimal nor as hex.
            RecordingStatus result = RecordingStatus.ROff;
            int status = 0;

            bool ret = DriveCommunication.TryParseInt32(input, out status);
            if (ret == false)
            {
                ret = DriveCommunication.TryParseHexInt32(input, out status);
                if (ret == false)
                {
                    return result;
                }
            }

            // BitConverter.GetBytes yields machine-order bytes; on a little-endian machine
            // BitArray index 16 is the 2^16 bit of status.
            byte[] input_byte = BitConverter.GetBytes(status);
            BitArray myBA1 = new BitArray(input_byte);

            // Only bits 16 and 17 count: 0x30000 gives RProgress, 0x10000 RWait, 0x20000 REnd, and
            // 0 or any value with both clear gives ROff.
            if (myBA1.Get(16) && myBA1.Get(17))
            {
                // Bit16: Recording, Bit17: Waiting forever
                result = RecordingStatus.RProgress;
            }

            else if (myBA1.Get(16) && !myBA1.Get(17))
            {
                // Bit16: Recording, !Bit17: Waiting forever
                result = RecordingStatus.RWait;
            }

            else if (!myBA1.Get(16) && myBA1.Get(17))
            {
                // !Bit16: Recording, Bit17: Waiting forever
                result = RecordingStatus.REnd;
            }
            else if (!myBA1.Get(16) && !myBA1.Get(17))
            {
                // !Bit16: Recording, !Bit17: Waiting forever
                result = RecordingStatus.ROff;
            }

            return result;
        }

        /// <summary>
        /// Sends a recording related command to the drive.
        /// </summary>
        /// <param name="input">The command to transmit.</param>
        /// <param name="output">The output from the drive in response to the command.</param>
        /// <param name="error">A error structure with the description of any error that occurred</param>
        /// <param name="timeout"></param>
        /// <exception cref="RecorderAPIException">If the command failed for whatever reason</exception>
        private void SendRecorderCommand(string input, out string output, out IDriveErrorObject error, int timeout = 2500)
        {
            // Central wrapper for commands whose failure must abort the operation; callers that
            // want a false result instead call SendCommandAnalyzeError directly.
            bool isOk = Communication.SendCommandAnalyzeError(input, out output, out error, timeout);
            if (!isOk)
            {
                // The exception carries the command text, the command joined with the error's
                // string form, and the error object.
                throw new RecorderAPIException(input, string.Format("{0} {1}", input, error), error);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="input"></param>
        /// <param name="vx"></param>
        /// <returns>false if error in response or no data</returns>
        private bool GetRecHeadBuffer(string input, ref double[] vx)
        {
            // A BH reply needs at least the 20-character header; shorter replies, or any reply
            // containing "Error", make the polling loop in UploadRecordingData retry.
            if (input.Length < 20 || input.IndexOf("Error") > -1)
            {
                return false;
            }

            // The header holds data type, item size, item count and the float scale factor used by
            // FormDataArray.
            BH_HEAD bh = GetHeaders(input);
            // Sample hex text begins right after the 20 header characters.
            string dataString = input.Substring(20);
            // The payload must be exactly dataLength items of itemSize characters: 100 items of 8
            // characters need 800 characters. A partial reply is rejected rather than decoded.
            if (dataString.Length != bh.dataLength * bh.itemSize)
            {
                return false;
            }

            // Appends at _GPoint, so successive chunks of one signal land one after another in vx.
            FormDataArray(dataString, bh, ref vx);
            return true;
        }
        
        /// <summary>
        /// Parses the header section.
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>BH_Head struct</returns>
        private BH_HEAD GetHeaders(string input)
        {            
            // The header is fixed-width hex text: characters 0-1 data type, 2-3 item size, 4-7
            // item count, 8-11 time multiplier, 12-19 scale factor.
            BH_HEAD ret;            
            // Header for PlatDrive
            // byte[0] - data type
            // byte[1] - item size

            // Header for regular drive
            // byte[0] - data type
            // byte[1] - item size
            // byte[2] - mask
            // byte[3] - mask
            // byte[4-7] - depth

            string hex = "0x" + input.Substring(0, 2);
            // Each field is parsed from its hex characters, e.g. "08" gives an item size of 8.
            ret.varType = ParseHexInt32(hex);
            hex = "0x" + input.Substring(2, 2);            
            ret.itemSize = ParseHexInt32(hex);

            //  Header for Platinum

            //  Four more bytes for number of bytes
            // byte[4,5]
            hex = "0x" + input.Substring(4, 4);            
            ret.dataLength = ParseHexInt32(hex);

            //  Four more bytes for TimeMultiplier
            hex = "0x" + input.Substring(8, 4);            
            ret.timeMultiplier = ParseHexInt32(hex);

            // The four scale-factor bytes are parsed pairwise and stored in reverse, so the pair
            // at characters 12-13 becomes the last byte handed to BitConverter.ToSingle.
            short[] real_fFctorArrayBytes = new short[4];
            for (int i = 0; i < 4; i++)
            {                
                hex = "0x" + input.Substring(12 + (i * 2), 2);                
                // Two hex characters parse to 0..255 and fit in a short without sign issues.
                real_fFctorArrayBytes[3 - i] = ParseHexInt16(hex);
            }

            byte[] float_fFactorArrayBytes = new byte[4];

            for (int i = 0; i < float_fFactorArrayBytes.Length; i++)
            {
                // Narrows each parsed pair to a byte for BitConverter.ToSingle.
                float_fFactorArrayBytes[i] = (byte)real_fFctorArrayBytes[i];
            }

            // The four bytes are read as a single-precision float in machine byte order; this
            // becomes the multiplier applied to each sample.
            ret.fFactor = BitConverter.ToSingle(float_fFactorArrayBytes, 0);
            return ret;
        }

        /// <summary>
        /// Calculates the number of 1's in the integer's binary representation.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private int NumberOfSetBits(int i)
        {
            // Parallel bit count. Each pair of bits first becomes its own count: for 11 (binary
            // 1011) the result is 6, meaning pair counts 1 and 2.
            i -= (i >> 1) & 0x55555555;
            // Adjacent pair counts are added into 4-bit fields: for 6 this gives 2 + 1 = 3.
            i = (i & 0x33333333) + (int)((uint)(i >> 2) & 0x33333333);
            // Byte sums are formed, and multiplying by 0x01010101 gathers their total into the top
            // byte, which the shift by 24 returns: 3 becomes 0x03030303, which gives 3.
            return (((i + (i >> 4)) & 0x0F0F0F0F) * 0x01010101) >> 24;
        }

        /// <summary>
        /// Forms the configuration for Recording Variables.
        /// </summary>
        /// <param name="setup">The setup with the metadata.</param>
        /// <returns></returns>
        private int FormRc(RecordingSetup setup)
        {
            // Builds the RC mask while writing RV[1]..RV[n]. Signal i sets bit i, so three
            // accepted signals give 7.
            int returnedRc = 0;
            for (int i = 0; i < setup.SignalData.Count; i++)
            {
                // RV entries are 1-based while mask bits are 0-based: signal 0 goes to RV[1] and
                // bit 0.
                string query = string.Format("RV[{0}]={1}", i + 1, GetRvValue(setup.SignalData[i]));
                string output;
                IDriveErrorObject error;
                // Uses the non-throwing send, so a rejected RV ends the loop rather than aborting
                // configuration.
                bool isOk = Communication.SendCommandAnalyzeError(query, out output, out error, 1000);

                if (!isOk)
                {
                    // On a failure only earlier signals are kept: if the third RV is rejected the
                    // mask is 3, and the remaining signals are silently dropped.
                    return returnedRc;
                }

                // Only the loop index sets the bit, so the mask grows 1, 3, 7, ... regardless of
                // which signals were chosen.
                int signalBit = 1 << i;
                if (i == 0)
                    returnedRc = signalBit;
                else
                    returnedRc |= signalBit;
            }

            return returnedRc;
        }


        /**
         * 
         *	@brief Gets the value for the recording request, which needs to option to define the 
         *		signal index and the node that this signal refers.
         *	@param signalSetup - An object that holds info on the node and signal index.
         *	@return The value for the recording request (16 bits of signal index and 
         *		next 16 bits are the axis/socket indicator.
         * 
         */
        private static uint GetRvValue(RecorderSignalSetup signalSetup)
        {
            // Node 0 is used when neither axis nor socket is given.
            uint nodeVal = 0;
            if (signalSetup.AxisId != null)
            {
                nodeVal = (uint)signalSetup.AxisId;
            }
            // When both AxisId and SocketId are set, the socket wins because it is assigned last.
            if (signalSetup.SocketId != null)
            {
                nodeVal = (uint)signalSetup.SocketId;
            }

            // The signal index goes in the low 16 bits and the node in the high 16: SignalIndex 5
            // on axis 2 gives 5 + (2 << 16) = 131077.
            return (uint)(signalSetup.SignalMetaData.SignalIndex) + (nodeVal << 16);
        }


        /// <summary>
        /// Forms the trigger type.
        /// </summary>
        /// <param name="setup">The setup with the metadata.</param>
        /// <returns>
        /// The trigger type; 0 - in an error occurred, 2 - if the trigger is from standard type,
        /// 3 - if the trigger is from custom type.
        /// </returns>
        private int FormTriggerNotPlatDrive(RecordingSetup setup)
        {
            // With no trigger, nothing is sent and the method falls through to return 3.
            if (setup.TriggerSetup != null)
            {
                // The enum's numeric value is sent directly as RP[3] for the immediate, high and
                // GLOBDONE cases.
                int triggerSetupType = (int)setup.TriggerSetup.SetupType;

                // SimplIQ selects the mask builder in the low case and skips the FT thresholds of
                // AnalogNG in the custom case.
                bool isSimplIQ = (Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ);
                
                switch (setup.TriggerSetup.SetupType)
                {
                    // Immediate triggering sends only RP[3] and returns 2 at once, so no delay
                    // (RP[2]) is written.
                    case TriggerSetupType.RECTRG_IMMEDIATELY:
                        {
                            // Every send in this method uses the non-throwing form; any rejection
                            // makes the method return 0, and ConfigureRecording then returns
                            // false.
                            string query = "RP[3]=" + triggerSetupType;
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            return 2;
                        }
                    // Unlike the immediate case, this breaks out of the switch, so the delay is
                    // sent and the result is 3.
                    case TriggerSetupType.RECTRG_HIGH:
                        {
                            string query = "RP[3]=" + triggerSetupType;
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            break;
                        }
                    case TriggerSetupType.RECTRG_LOW:
                        {
                            // The low trigger always writes the literal 5 to RP[3], not the enum
                            // value, then adds a mask in RP[7] and a polarity in RP[6].
                            string query = "RP[3]=5";
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            // These defaults are always overwritten, since both mask builders
                            // assign both out values.
                            int trgMsk = 1, trgPol = 0;
                            // SimplIQ uses a loop-built mask from the signal index; other hardware
                            // uses a shift offset from index 1002 into bits 16 and up.
                            if (isSimplIQ)
                            {
                                // Simpliq
                                GetTriggerMaskSimpliq(out trgMsk, out trgPol, setup);
                            }
                            else
                            {
                                // OldDrive/ NG
                                GetTriggerMaskNG(out trgMsk, out trgPol, setup);
                            }

                            // The mask is written before the polarity; either rejection returns 0.
                            query = "RP[7]=" + trgMsk;
                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            query = "RP[6]=" + trgPol;
                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }
                            break;
                        }
                    // The trigger signal's index goes into RV[16], then the slope type into RP[3],
                    // then RP[1] as the code comment says; the levels follow after the delay.
                    case TriggerSetupType.CUSTOM_TRIGGER:
                        {
                            // The value for the recording request RV[]
                            string query = "RV[16]=" + setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalIndex;
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            // On non-SimplIQ drives, analog trigger signals (SignalType 1) get
                            // their thresholds as FT values here, which is why the level block
                            // below skips them.
                            if (!isSimplIQ)
                            {
                                if(!AnalogNG(setup))
                                    return 0;
                            }                                

                            // The trigger criteria 
                            query = "RP[3]=" + (int)setup.TriggerSetup.SlopeType;
                            // The slope enum's numeric value is sent as the trigger criterion.
                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            // WaitForever = TRUE
                            query = "RP[1]=" + (32768);
                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }
                            break;
                        }
                    // GLOBDONE selects the trigger signal through RV[16], sets RP[3] to the enum
                    // value and returns 2 without sending a delay.
                    case TriggerSetupType.GLOBDONE:
                        {
                            // The value for the recording request RV[]
                            string query = "RV[16]=" + setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalIndex;
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            string triggerQuery = "RP[3]=" + triggerSetupType;
                            if (!Communication.SendCommandAnalyzeError(triggerQuery, out output, out error, 500))
                            {
                                return 0;
                            }

                            return 2;
                        }
                }

                // Reached by the high, low and custom cases and by any setup type the switch does
                // not list; the delay is sent in its default string form.
                string delayQuery = "RP[2]=" + (setup.TriggerSetup.Delay).ToString();
                string delayOutput;
                IDriveErrorObject delayError;

                if (!Communication.SendCommandAnalyzeError(delayQuery, out delayOutput, out delayError, 500))
                {
                    return 0;
                }

                // Custom trigger
                if (setup.TriggerSetup.SetupType == TriggerSetupType.CUSTOM_TRIGGER)
                {
                    // The value for the recording request RV[]
                    if (isSimplIQ || setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalType != 1)
                    {
                        // Levels go to RP[4] (and RP[5] for a window) with invariant formatting.
                        // These sends use SendCommand without checking the result, so a rejected
                        // level does not change the returned 3.
                        if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Positive)
                        {
                            SendRp4Or5(setup, "4", setup.TriggerSetup.High);
                        }
                        if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Negative)
                        {
                            SendRp4Or5(setup, "4", setup.TriggerSetup.Low);
                        }
                        // A window writes its low bound to RP[5] before its high bound to RP[4];
                        // positive and negative slopes use only RP[4].
                        if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Window)
                        {
                            SendRp4Or5(setup, "5", setup.TriggerSetup.Low);
                            SendRp4Or5(setup, "4", setup.TriggerSetup.High);
                        }
                    }
                }
            }

            // 3 is returned both for a trigger configured past the switch and for no trigger at
            // all.
            return 3;
        }

        /// <summary>
        /// Forms the trigger type.
        /// </summary>
        /// <param name="setup">The setup with the metadata.</param>
        /// <returns>
        /// The trigger type; 0 - in an error occurred, 2 - if the trigger is from standard type,
        /// 3 - if the trigger is from custom type.
        /// </returns>
        private int FormTriggerPlatDrive(RecordingSetup setup)
        {
            // Same protocol as FormTriggerNotPlatDrive with PlatDrive differences: no GLOBDONE
            // case, the low mask always comes from GetTriggerMaskNG, and the custom trigger signal
            // is selected by a packed RP[1] value.
            if (setup.TriggerSetup != null)
            {
                int triggerSetupType = (int)setup.TriggerSetup.SetupType;

                // Any setup type missing from this switch, GLOBDONE included, skips to the delay
                // and yields 3.
                switch (setup.TriggerSetup.SetupType)
                {
                    // As on other hardware, immediate triggering returns 2 with no delay sent.
                    case TriggerSetupType.RECTRG_IMMEDIATELY:
                        {
                            string query = "RP[3]=" + triggerSetupType;
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            return 2;
                        }
                    case TriggerSetupType.RECTRG_HIGH:
                        {
                            string query = "RP[3]=" + triggerSetupType;
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            break;
                        }
                    // Writes RP[3]=5, then mask RP[7] and polarity RP[6], exactly as on other
                    // drives but without the SimplIQ variant.
                    case TriggerSetupType.RECTRG_LOW:
                        {
                            string query = "RP[3]=5";
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            int trgMsk = 1, trgPol = 0;

                            // The mask lands in bits 16 and up, counted from signal index 1002
                            // (see GetTriggerMaskNG).
                            GetTriggerMaskNG(out trgMsk, out trgPol, setup);

                            query = "RP[7]=" + trgMsk;
                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            query = "RP[6]=" + trgPol;
                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }
                            break;
                        }
                    // The trigger signal is packed with GetRvValue, so its axis or socket travels
                    // in the high 16 bits of RP[1]; no RV[16] or RP[1]=32768 is sent here.
                    case TriggerSetupType.CUSTOM_TRIGGER:
                        {
                            // The value for the recording request RV[]
                            string query = "RP[1]=" + GetRvValue(setup.TriggerSetup.TriggerSignal);
                            string output;
                            IDriveErrorObject error;

                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            // Runs on every PlatDrive custom trigger; for analog signals it writes
                            // FT thresholds with checked sends and returns 0 if one is rejected.
                            if (!AnalogNG(setup))
                                return 0;

                            query = "RP[3]=" + (int)setup.TriggerSetup.SlopeType;
                            if (!Communication.SendCommandAnalyzeError(query, out output, out error, 500))
                            {
                                return 0;
                            }

                            // Thresholds are also written through SendFtPlatDrive, which does not
                            // check the reply. A window sends its low bound to FT[2] and its high
                            // bound to FT[1].
                            if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Positive)
                            {
                                SendFtPlatDrive("1", setup.TriggerSetup.High);
                            }
                            if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Negative)
                            {
                                SendFtPlatDrive("1", setup.TriggerSetup.Low);
                            }
                            if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Window)
                            {
                                SendFtPlatDrive("2", setup.TriggerSetup.Low);
                                SendFtPlatDrive("1", setup.TriggerSetup.High);
                            }                            
                            
                            break;
                        }
                }

                // The delay goes to RP[2] for every non-immediate trigger; its rejection is the
                // last way to get 0.
                string delayQuery = "RP[2]=" + (setup.TriggerSetup.Delay).ToString();
                string delayOutput;
                IDriveErrorObject delayError;

                if (!Communication.SendCommandAnalyzeError(delayQuery, out delayOutput, out delayError, 500))
                {
                    return 0;
                }
            }

            // 3 is returned when a trigger was set up past the switch or when there is no trigger.
            return 3;
        }

        /// <summary>
        /// Form the Sample of a data in the array
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="bh"> header for conver to fFactor value, type of value</param>        
        /// <param name="vx">Samples array</param>
        private void FormDataArray(string input, BH_HEAD bh, ref double[] vx)
        {
            // Each hex item is parsed into w.ulData and then read back through the member matching
            // the header's type and size.
            UnD w = new UnD();
            w.ulData = new UInt64();

            // SimplIQ changes two decodings below: 16-character items of types 0 and 2 are
            // skipped, and 8-character type-1 items are parsed as signed integers.
            bool isSimplIQ = (Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ);            

            // Walks the hex text itemSize characters at a time; with itemSize 8 each item is 8 hex
            // digits, a 32-bit value.
            for (int i = 0, len = input.Length; i < len; i += bh.itemSize)
            {
                // GetRecHeadBuffer has already checked that the text length is dataLength *
                // itemSize, so each slice is complete.
                string s = input.Substring(i, bh.itemSize);
                w.ulData = ParseHexUint64(s);
                
                // Stops once vx is full, so extra items in the last chunk are dropped rather than
                // written past the array.
                if (vx.Length <= _GPoint)
                {
                    return;
                }
                // Types 0 and 2 are integers and type 1 is floating point, both scaled by fFactor;
                // type 3 is stored unscaled. Unknown types or sizes leave _GPoint unchanged, so
                // the item is lost without an error.
                switch (bh.varType)
                {
                    case 0:
                    case 2:
                        {
                            switch (bh.itemSize) // bytes
                            {
                                case 4:
                                    vx[ _GPoint++] = w.sData * bh.fFactor;
                                    break;
                                case 8:
                                    // Re-signs a 32-bit pattern: when lData holds 4294967295
                                    // (0xFFFFFFFF), subtracting 4294967296 gives -1, which is then
                                    // scaled.
                                    if (w.lData >= 2147483648)
                                    {
                                        w.lData -= 4294967296;
                                    }
                                    vx[_GPoint++] = w.lData * bh.fFactor;
                                    break;
                                case 16:
                                    // On SimplIQ the item is skipped and _GPoint does not move, so
                                    // that sample slot stays at its default value.
                                    if (isSimplIQ)
                                        break; // not supported

                                    vx[_GPoint++] = w.dData * bh.fFactor;
                                    break;
                            }
                            break;
                        }

                    case 1:
                        {
                            switch (bh.itemSize) // bytes
                            {
                                case 4:                                    
                                    vx[_GPoint++] = w.sData * bh.fFactor;
                                  
                                    break;
                                case 8:
                                    // SimplIQ treats 8-character type-1 items as 32-bit signed
                                    // integers rather than floats, re-signed the same way:
                                    // "FFFFFFFE" gives -2 before scaling.
                                    if (isSimplIQ)
                                    {
                                        long temp = ParseHexInt64(s);

                                        if(temp >= 2147483648)                                        
                                        {
                                            temp -= 4294967296;                                            
                                        }

                                        vx[_GPoint++] = temp * bh.fFactor;
                                   
                                    }
                                    else
                                    {
                                        vx[_GPoint++] = w.fData * bh.fFactor;
                                    }                                  

                                    break;
                            }
                            break;
                        }
                    case 3:
                        {
                            // Type 3 ignores fFactor and stores the value as read.
                            vx[_GPoint++] = w.fData;
                            break;
                        }
                }
            }
        }

        private void SendFtPlatDrive(string num, double fLevel)
        {
            // Invariant culture always writes a '.' decimal point, so 1.5 is sent as "1.5"
            // whatever the machine's locale.
            string query = "FT[" + num + "]=" + fLevel.ToString(CultureInfo.InvariantCulture);
            string output;

            // SendCommand's result is not checked, so a rejected FT value does not fail
            // configuration.
            Communication.SendCommand(query, out output, 500);
        }

        private void SendRp4Or5(RecordingSetup setup, string num, double fLevel)
        {
            // Analog custom triggers on non-SimplIQ drives send nothing here, since their levels
            // go through FT in AnalogNG.
            bool isSimplIQ = (Communication.ProductInfo.HardwareType == DriveHardwareType.SimplIQ);
            if (!isSimplIQ && setup.TriggerSetup.SetupType == TriggerSetupType.CUSTOM_TRIGGER
                && setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalType == 1)
            { // Analog in NG mode
            }
            else
            {
                string output;
                // Writes RP[num] with invariant formatting, and like SendFtPlatDrive does not
                // check the reply.
                string query = "RP[" + num + "]=" + fLevel.ToString(CultureInfo.InvariantCulture);
                Communication.SendCommand(query, out output, 500);
            }

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="i">currently request signal's index</param>
        /// <param name="vx"></param>
        /// <param name="recordingLength">n command value of RC command</param>
        /// <param name="signalsNum">how much signals do we have</param>
        private void UploadRecordingData(int i, ref double[] vx, int recordingLength, int signalsNum)
        {
            // PlatDrive hardware uses the binary chunked upload; everything below is the hex-text
            // protocol.
            if (Communication.ProductInfo.HardwareType == DriveHardwareType.PlatDrive)
            {
                UploadRecordingDataOnPlatinumDrive(i, ref vx, signalsNum);
                return;
            }


            string output;
            IDriveErrorObject error;

            // Number of iterations for uploading of single signal.
            int recordingIterations = 100;

            // Direct the reading number to be the next 100 from the last.
            int startIdx = 0;

            // How much to read till now
            int total = 0;

            // Uploads in windows of up to 100 samples: with RL 250 the windows are 0-99, 100-199
            // and 200-249, and an RL of 0 skips the loop.
            while (total < recordingLength)
            {
                // total becomes the end of this window, and RP[9] takes it minus one as an
                // inclusive last index.
                total += recordingIterations;
                // Each window is selected with RP[8] and RP[9] before it is fetched with BH;
                // SendRecorderCommand throws on rejection.
                SendRecorderCommand("RP[8]=" + startIdx, out output, out error);
                SendRecorderCommand("RP[9]=" + (total - 1), out output, out error);

                // The bit for signal i selects which recorded signal BH returns, matching the RC
                // mask built by FormRc.
                int signalNum = 1 << i;
                bool ready;

                // Starts the per-window timeout clock; the BH request is repeated until its reply
                // decodes.
                DateTime startTime = DateTime.Now;                
                do
                {
                    if (_isStop == true)
                    {
                        return;
                    }

                    // BH is re-sent on every poll, so each retry fetches a fresh reply for the
                    // same window.
                    SendRecorderCommand("BH=" + signalNum, out output, out error);

                    // Calculate precent of current recording (module * 100/noofsignals), [ max number of recording signal = 8 since 
                    // it's the bits num of the Configuration register]
                    int precent = i * (100 / signalsNum) + ((100 / signalsNum) * (total * 100 / recordingLength) / 100);

                    // Present the result.
                    if (_acceptResultEvent != null)
                    {
                        // Progress gives each signal a 100/signalsNum share plus the fraction
                        // done: 4 signals, i=1, total 100 of 250 gives 25 + 25*40/100 = 35. With 3
                        // signals the last one peaks at 99.
                        _acceptResultEvent(precent < 100 ? precent : 100, null);
                    }

                    // Form the recording x and y (if it exists) buffer for the next signal
                    ready = GetRecHeadBuffer(output, ref vx);
                    if (!ready)
                    {
                        // Once more than three whole seconds pass without a usable reply, the
                        // upload aborts with a TimeoutException whose message is the signal index.
                        if (DateTime.Now.Subtract(startTime).Seconds > 3)
                        {
                            throw new TimeoutException(i.ToString());
                        }
                        // Waits 10 ms between BH polls.
                        Thread.Sleep(10);
                    }
                } while (!ready);

                // Shrinks the next window to the remaining count: with RL 250 and total 200 the
                // last window is 50, and after it the remaining count 0 ends the upload.
                recordingIterations = ((recordingLength - total) > recordingIterations)
                                          ? recordingIterations
                                          : Math.Abs(recordingLength - total);

                if (recordingIterations == 0) return;
                // The next window starts right after the previous one's inclusive end.
                startIdx = total;
            }
        }

        /// <summary>
        /// CAN uploads fetch each signal in one transfer instead of windows; progress jumps by one
        /// signal's share per call.
        /// </summary>
        private void UploadRecordingDataOnCAN(int i, ref double[] vx, int signalsNum)
        {
            // PlatDrive hardware on CAN still uses the binary BH[2] transfer and header scaling;
            // other drives use hex text.
            bool isPlatiniumDrive = Communication.ProductInfo.HardwareType == DriveHardwareType.PlatDrive;

            string output;
            IDriveErrorObject error;

            // The window registers are set to 0 before the single transfer.
            SendRecorderCommand("RP[8]=" + 0, out output, out error);
            SendRecorderCommand("RP[9]=" + 0, out output, out error);
                              
            int signalNum = 1 << i;

            if (_isStop == true)
            {
                return;
            }

            // The recording header is re-read for every signal and must pass its checksum before
            // data is fetched.
            if (isPlatiniumDrive)
            {
                PlatinumRecordingHeader recordingHeader = GetPlatinumRecordingHeader();
                byte[] data = GetBhDataPlatinumDrive(signalNum);

                // Present the result.
                int percent = (i + 1) * (100 / signalsNum);

                // Progress is reported once per signal: with 3 signals, signal 0 reports 33 and
                // signal 2 reports 99.
                if (_acceptResultEvent != null)
                {
                    _acceptResultEvent(percent < 100 ? percent : 100, null);
                }


                // The signal's type and size come from the personality table, indexed by the low
                // 16 bits of its rvArray entry.
                DraleLix.Common.EASComponents.Personality.SignalMetaData signalMetaData = Communication.PersonalityModel.SignalsMetaData[(int)recordingHeader.rvArray[i] & 0xFFFF];
                
                ConvertDataArrayToSamplesOnPlatinumDrive(i, signalMetaData, data, recordingHeader, ref vx);
            }
            else
            {
                // Non-PlatDrive CAN drives use a 12000 ms BH timeout, and the GetRecHeadBuffer
                // result below is not checked, so a rejected reply leaves that signal's array
                // unfilled without retrying.
                string qBh = "BH=" + signalNum;
                SendRecorderCommand(qBh, out output, out error, 12000);

                // Present the result.
                int percent = (i + 1) * (100 / signalsNum);

                if (_acceptResultEvent != null)
                {
                    _acceptResultEvent(percent < 100 ? percent : 100, null);
                }
                // update graphs..
                GetRecHeadBuffer(output, ref vx);
            }
        }

        /// <summary>
        /// Analog NG :  request code we send
        /// most common       getOldDriveAnalogTrigger();
        ///                                  RP[1] g_cra[lCH - 1];
        ///                                  RP[11] 8034, 8042, 8050, 8058;
        ///                                  RP[16] 8038, 8046, 8054, 8062;
        /// </summary>
        /// <param name="shMask"></param>
        /// <param name="shPol"></param>
        /// <param name="setup"></param>
        /// <returns></returns>        
        private void GetTriggerMaskNG(out int shMask, out int shPol, RecordingSetup setup)
        {
            // The mask is 1 shifted by SignalIndex - 1002 + 16: SignalIndex 1003 gives 1 << 17 =
            // 131072; a positive slope sets the same bit in the polarity, anything else leaves it
            // 0.
            shMask = 1;
            shPol = 0;

            // Actually a shift since Digital GP_INPUT is indeed set in registers 16-23
            shMask = shMask << (setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalIndex - 1002 + 16);

            // in case we prefer to go with DI = 1.
            if (setup.TriggerSetup.SlopeType == TriggerSlope.Positive)
                shPol = (1 << (setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalIndex - 1002 + 16));
        }

        /// <summary>
        /// Writes FT thresholds for analog trigger signals (SignalType 1) only; other signal types
        /// return true with nothing sent. Each send is checked, and the first rejection returns
        /// false, which the trigger builders turn into 0.
        /// </summary>
        private bool AnalogNG(RecordingSetup setup)
        {
            string query;
            string output;
            IDriveErrorObject error;

            // Analog type only
            if (setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalType == 1)
            {
                // Positive slopes use the High level and negative slopes the Low level, both
                // written to FT[1].
                if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Positive)
                {
                    query = "FT[1]=" + setup.TriggerSetup.High.ToString(CultureInfo.InvariantCulture);
                    if (!Communication.SendCommandAnalyzeError(query, out output, out error, 1000))
                    {
                        return false;
                    }
                }
                if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Negative)
                {
                    query = "FT[1]=" + setup.TriggerSetup.Low.ToString(CultureInfo.InvariantCulture);
                    if (!Communication.SendCommandAnalyzeError(query, out output, out error, 1000))
                    {
                        return false;
                    }
                }
                // A window writes High to FT[1] before Low to FT[2]; if FT[1] is rejected, FT[2]
                // is not sent.
                if (setup.TriggerSetup.SlopeType == DraleLix.Common.EASComponents.Recording.TriggerSlope.Window)
                {
                    query = "FT[1]=" + setup.TriggerSetup.High.ToString(CultureInfo.InvariantCulture);
                    if (!Communication.SendCommandAnalyzeError(query, out output, out error, 1000))
                    {
                        return false;
                    }
                    query = "FT[2]=" + setup.TriggerSetup.Low.ToString(CultureInfo.InvariantCulture);
                    if (!Communication.SendCommandAnalyzeError(query, out output, out error, 1000))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Get Simpliq Mask.
        /// </summary>
        /// <param name="shMask"></param>
        /// <param name="shPol"></param>
        /// <param name="setup"></param>
        private void GetTriggerMaskSimpliq(out int shMask, out int shPol, RecordingSetup setup)
        {
            // Only the last loop pass counts: SignalIndex 3 leaves shMask = 1 << 2 = 4, and a
            // positive slope gives shPol = 4. SignalIndex 0 or below keeps the defaults of 1 and
            // 0.
            shMask = 1;
            shPol = 0;
            // Each pass overwrites rather than accumulates, so earlier bits are not kept.
            for (int i = 0; i < setup.TriggerSetup.TriggerSignal.SignalMetaData.SignalIndex; i++)
            {
                shMask = 1 << i;
                if (setup.TriggerSetup.SlopeType == TriggerSlope.Positive)
                {                
                    shPol = 1 << i;
                }
            }
        }

        /// <summary>
        /// Uploads one PlatDrive signal in chunks over binary BH[2] transfers, scaling each chunk
        /// into vx at _GPoint.
        /// </summary>
        private void UploadRecordingDataOnPlatinumDrive(int signalNumberInRvArray, ref double[] vx, int signalsNum)
        {
            string output;
            IDriveErrorObject error;

            // The header supplies the recorded length, the per-signal rv entry and the scale
            // factor, and is re-read and checksum-verified for each signal.
            PlatinumRecordingHeader recordingHeader = GetPlatinumRecordingHeader();
            int recordingLengthInSamples = recordingHeader.actualLengthInSamples;

            int curIndex;

            // The chunk size depends on transport and sample width: 4-byte samples give 250 per
            // chunk over USB or IP over EoE and 16380 over plain IP. RS232 and any other transport
            // use 500.
            int numOfSamplesToUploadAtOnce = 500;

            DraleLix.Common.EASComponents.Personality.SignalMetaData signalMetaData = Communication.PersonalityModel.SignalsMetaData[(int)recordingHeader.rvArray[signalNumberInRvArray] & 0xFFFF];
            if (Communication is DriveIPCommunication)
            {
                if (Communication.CommunicationInfo.IsOverEOE)
                    numOfSamplesToUploadAtOnce = 1000 / signalMetaData.SignalSize;
                else
                    numOfSamplesToUploadAtOnce = 65523 / signalMetaData.SignalSize;
            }
            else if (Communication is DriveUSBCommunication)
            {
                numOfSamplesToUploadAtOnce = 1000 / signalMetaData.SignalSize;
            }
            else if (Communication is DriveRS232Communication)
            {
                numOfSamplesToUploadAtOnce = 500;
            }
            
            // Loops until the chunk end reaches the recorded length: 600 samples in chunks of 250
            // request 0-249, 250-499 and 500-749.
            for (int startIndex = curIndex = 0; curIndex < recordingLengthInSamples; )
            {
                // The chunk end may pass the recorded length; conversion stops once vx is full.
                curIndex = startIndex + numOfSamplesToUploadAtOnce;
                SendRecorderCommand("RP[8]=" + startIndex, out output, out error);
                // A chunk size of 0 (a sample width over 1000 bytes, or over 65523 on plain IP)
                // requests only sample 0, and the loop then breaks after one pass.
                SendRecorderCommand("RP[9]=" + (numOfSamplesToUploadAtOnce == 0 ? 0 : (curIndex - 1)), out output, out error);

                // Checked after the window registers are set and before the transfer; a stop
                // leaves vx partly filled.
                if (_isStop == true)
                    return;

                // payload		=	signals * samples * 4 byte float data				
                byte[] payload = GetBhDataPlatinumDrive(1 << signalNumberInRvArray);

                //Calculate start (curIndex) and end(recordingLengthInSamples) as a percentage.
                int percentage_of_payload = signalNumberInRvArray * (100 / signalsNum) + ((100 / signalsNum) * (curIndex * 100 / recordingLengthInSamples) / 100);

                // The percentage can pass 100 on the last chunk and is clamped: with one signal, a
                // chunk end of 750 over 600 samples gives 125, reported as 100.
                if (_acceptResultEvent != null)
                {
                    _acceptResultEvent(percentage_of_payload < 100 ? percentage_of_payload : 100, null);
                }

                // BH_Step: Scale readings and return.                
                ConvertDataArrayToSamplesOnPlatinumDrive(signalNumberInRvArray, signalMetaData, payload, recordingHeader, ref vx);

                // Guards against an endless loop when startIndex could never advance.
                if (numOfSamplesToUploadAtOnce == 0)
                    break;

                startIndex += numOfSamplesToUploadAtOnce;
            }                       
        }

        /// <summary>
        /// Fetches one signal's samples as raw bytes; signalRegCode is the bit mask of the wanted
        /// signal.
        /// </summary>
        private byte[] GetBhDataPlatinumDrive(int signalRegCode)
        {
            byte[] buffer;

            string qBh = "BH[2]=" + signalRegCode;

            // AnalyzePlatinumBhCommand reads the payload length from the 4 bytes after the echo;
            // the read uses an 8000 ms timeout.
            ErrorType ret = Communication.ReadBinary(qBh, new AnalyzePlatinumBhCommand(), false, 8000, out buffer);

            // Any ErrorType other than NoError throws a RecorderAPIException with no error object
            // attached.
            if (ret != ErrorType.NoError)
            {
                throw new RecorderAPIException(qBh, string.Format(LibraryErrorDescriptions.ErrorExecutingBH, ret), null);
            }

            return buffer;
        }

        /// <summary>
        /// Reads the binary recording header with RH[1]=0 and rejects it if its 16-bit checksum
        /// does not match.
        /// </summary>
        private PlatinumRecordingHeader GetPlatinumRecordingHeader()
        {
            byte[] buffer;

            // Up to 293 bytes are requested with an 800 ms timeout; the reply is then mapped onto
            // PlatinumRecordingHeader.
            Communication.ReadBinaryAllOrPartial("RH[1]=0", 293u, 800, out buffer);

            // The struct is packed to 1 byte, so its fields sit at fixed offsets in the buffer.
            PlatinumRecordingHeader recordingHeader = PlatinumRecordingHeader.ByteArrayToPlatinumRecordingHeader(buffer);

            ushort calculated_checksum = 0;

            // The checksum covers rhLength bytes from offset 14, just past the 8-byte tmp, the
            // 4-byte rhLength and the 2-byte checksum, so the checksum field is not part of its
            // own sum.
            CheckSum.CalcChecksum16bit(buffer.Skip(14).Take((int)recordingHeader.rhLength).ToArray(), ref calculated_checksum);

            // A mismatch throws a plain Exception carrying both values, which aborts the whole
            // upload.
            if (!CheckSum.DoesChecksum16BitMatch(calculated_checksum, recordingHeader.checksum))
            {
                throw new Exception("Error uploading recorded signal, checksum doesn't match " + calculated_checksum + " != " + recordingHeader.checksum);
            }

            return recordingHeader;
        }

        /// <summary>
        /// Converts the binary samples of a signal into scaled values.
        /// </summary>
        /// <param name="signalNumberInRvArray">The index of the signal in the recording header.</param>
        /// <param name="sig">The signal meta data.</param>
        /// <param name="data">The raw data.</param>
        /// <param name="bh">The recording header holding the scaling factors.</param>
        /// <param name="vx">Samples array</param>
        private void ConvertDataArrayToSamplesOnPlatinumDrive(int signalNumberInRvArray, DraleLix.Common.EASComponents.Personality.SignalMetaData sig, byte[] data, PlatinumRecordingHeader bh, ref double[] vx)
        {
            // Decodes little-endian binary samples of SignalSize bytes each and scales them by the
            // header factor of this signal.
            UnD w = new UnD();
            // The factor is chosen by the signal's position in the rv array, which matches the bit
            // used in BH[2].
            double factor = bh.rfArray[signalNumberInRvArray];
            // One sample buffer is reused for every sample of the signal.
            byte[] sample = new byte[sig.SignalSize];

            // Steps through the payload one sample width at a time: 8 bytes of 2-byte samples give
            // 4 values.
            for (int i = 0, len = data.Length; i < len; i += sig.SignalSize)
            {
                int dataIndex = i;
                for (int j = 0; j < sig.SignalSize; j++)
                {
                    sample[j] = data[dataIndex];
                    dataIndex++;
                }

                // Stops when vx is full, so a chunk reaching past the recorded length is cut off.
                if (vx.Length <= _GPoint)
                {
                    return;
                }

                // SignalType 0 is signed integer and 1 is floating point; other types or sizes
                // write nothing and leave _GPoint unchanged.
                switch (sig.SignalType)
                {
                    case 0:
                        {
                            switch (sig.SignalSize) // bytes
                            {
                                // One-byte samples are signed: 0xFF becomes -1 before scaling.
                                case 1:
                                    vx[_GPoint++] = (sbyte)sample[0] * factor;
                                    break;
                                // Bytes FE FF read by BitConverter on a little-endian machine give
                                // -2, read back through sData and scaled.
                                case 2:
                                    w.lData = BitConverter.ToInt16(sample, 0);
                                    vx[_GPoint++] = w.sData * factor;
                                    break;
                                // The Int32 value is stored in lData, the same re-signing as the
                                // hex path is applied, and the result is scaled.
                                case 4:
                                    w.lData = BitConverter.ToInt32(sample, 0);
                                    if (w.lData >= 2147483648)
                                    {
                                        w.lData -= 4294967296;
                                    }
                                    vx[_GPoint++] = w.lData * factor;
                                    break;
                                case 8:
                                    w.lData = BitConverter.ToInt64(sample, 0);
                                    vx[_GPoint++] = w.lData * factor;
                                    break;
                            }
                            break;
                        }
                    // Floats and doubles are read in machine byte order and multiplied by the
                    // header factor.
                    case 1:
                        {
                            switch (sig.SignalSize) // bytes
                            {
                                case 4:
                                    w.fData = BitConverter.ToSingle(sample, 0);
                                    vx[_GPoint++] = w.fData * factor;
                                    break;
                                case 8:
                                    w.dData = BitConverter.ToDouble(sample, 0);
                                    vx[_GPoint++] = w.dData * factor;
                                    break;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Byte-exact image of the recording header: offsets follow field order with no padding,
        /// tmp at 0, rhLength at 8, checksum at 12 and actualLengthInSamples at 14, for 292 bytes
        /// in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PlatinumRecordingHeader
        {
            /// <summary>
            /// Occupies the first 8 bytes so that rhLength starts at offset 8, as the checksum
            /// offset of 14 assumes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            readonly string tmp;

            /// <summary>
            /// Number of bytes the checksum spans, counted from offset 14.
            /// </summary>
            public readonly uint rhLength;
            public readonly ushort checksum;
            /// <summary>
            /// Recorded samples per signal; the PlatDrive upload loop runs until it reaches this
            /// value.
            /// </summary>
            public readonly int actualLengthInSamples;
            public readonly ushort recordingGap;
            public readonly float tsCommandValue;
            public readonly ushort hsCommandValue;
            public readonly ushort rcCommandValue;

            /// <summary>
            /// One entry per recording slot; the upload code uses only the low 16 bits, as an index
            /// into the personality's SignalsMetaData.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public readonly uint[] rvArray;

            /// <summary>
            /// Per-slot scale factors that multiply each decoded sample.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public readonly double[] rfArray;

            public readonly uint rp01;
            public readonly uint rp02;
            public readonly uint rp03;
            public readonly uint rp04;
            public readonly uint rp06;
            public readonly uint rp07;
            public readonly uint rp10;
            public readonly uint rp16;
            public readonly uint rp19;
            public readonly uint rp20;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public readonly double[] ftArray; // If all zeroes - should not be used

            /// <summary>
            /// Pins the byte array so its address stays fixed while Marshal.PtrToStructure copies
            /// the fields, then releases the pin.
            /// </summary>
            public static PlatinumRecordingHeader ByteArrayToPlatinumRecordingHeader(byte[] bytes)
            {
                GCHandle gcHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                PlatinumRecordingHeader stuff = (PlatinumRecordingHeader)Marshal.PtrToStructure(gcHandle.AddrOfPinnedObject(), typeof(PlatinumRecordingHeader));
                // The struct is a copy, so freeing the handle does not affect the returned header.
                gcHandle.Free();
                return stuff;
                         
            }
        }

        /// <summary>
        /// Tells the binary read how to size a BH[2] reply: a 4-byte length follows the echoed
        /// command.
        /// </summary>
        private class AnalyzePlatinumBhCommand : IHeaderAnalyzer
        {
            public int HeaderSize
            {
                get
                {
                    return 4/*sizeof(uint)*/;
                }
            }
            public int CalculateActualSize(int echoSize, List<byte> tempBuff)
            {
                // Reads the int32 just after the echo: with a 7-byte echo, bytes 7-10 give the
                // payload size, in machine byte order.
                return BitConverter.ToInt32(tempBuff.GetRange(echoSize, 4).ToArray(), 0);
            }
        }

        /// <summary>
        /// The hex parsers normalize the text through DriveCommunication.NormalizeHexString, then
        /// parse with NumberStyles.HexNumber and invariant culture; malformed text throws a
        /// FormatException.
        /// </summary>
        private ulong ParseHexUint64(string str)
        {
            str = DriveCommunication.NormalizeHexString(str);
            return ulong.Parse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture); 
        }

        private int ParseHexInt32(string str)
        {
            str = DriveCommunication.NormalizeHexString(str);
            return int.Parse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private short ParseHexInt16(string str)
        {
            str = DriveCommunication.NormalizeHexString(str);
            return short.Parse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private long ParseHexInt64(string str)
        {
            str = DriveCommunication.NormalizeHexString(str);
            return long.Parse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
