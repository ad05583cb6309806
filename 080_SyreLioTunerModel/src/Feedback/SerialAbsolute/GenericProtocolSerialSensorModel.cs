/*
 * Adds a configurable frame layout to the serial absolute model: protocol bit count, error bit
 * position and polarity, position LSB index, and Gray or binary data coding. On init,
 * SerialAbsoluteAfterInit reads CA[22], CA[23], CA[67] and the protocol-bits parameter and passes
 * them to the abstract SetProtocolBits and SetErrorBits. It then calls the
 * GenericProtocolAfterInit hook. On save, SerialAbsoluteAfterSave writes the same parameters back,
 * records each name in _paramsNames and ends with the GenericProtocolAfterSave hook. The coding
 * choice is kept in bit 1 of CA[60].
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{

    public abstract class GenericProtocolSerialSensorModel : SerialAbsoluteSensorModel
    {
        private int _errorBitNumber;
        private ErrorBitLogicEnum _errorBitLogic;
        private int _protocolBits;
        private int _positionLSBNumber;
        private DataPresentation _sensorDataPresentation;

        public GenericProtocolSerialSensorModel(SensorID sensorId) : base(sensorId)
        {
        }

        public int ErrorBitNumber
        {
            get
            {
                return this._errorBitNumber;
            }

            set
            {
                if (this._errorBitNumber != value)
                {
                    this._errorBitNumber = value;
                    this.OnPropertyChanged("ErrorBitNumber", true);
                }
            }
        }

        public ErrorBitLogicEnum ErrorBitLogic
        {
            get
            {
                return this._errorBitLogic;
            }

            set
            {
                if (this._errorBitLogic != value)
                {
                    this._errorBitLogic = value;
                    this.OnPropertyChanged("ErrorBitLogic", true);
                }
            }
        }

        public int ProtocolBits
        {
            get
            {
                return this._protocolBits;
            }

            // Keeps ErrorBitNumber inside the frame. With 16 protocol bits an error bit of 20 is
            // lowered to 15, and a negative bit count sets it to -1. The error bit is adjusted and
            // notifies before ProtocolBits raises its own change.
            set
            {
                if (this._protocolBits != value)
                {
                    this._protocolBits = value;
                    if (this.ErrorBitNumber > this._protocolBits - 1)
                    {
                        if (this._protocolBits >= 0)
                        {
                            this.ErrorBitNumber = this._protocolBits - 1;
                        }
                        else
                        {
                            this.ErrorBitNumber = -1;
                        }
                    }

                    this.OnPropertyChanged("ProtocolBits", true);
                }
            }
        }

        public int PositionLSBNumber
        {
            get
            {
                return this._positionLSBNumber;
            }

            set
            {
                if (this._positionLSBNumber != value)
                {
                    this._positionLSBNumber = value;
                    this.OnPropertyChanged("PositionLSBNumber", true);
                }
            }
        }

        public DataPresentation SensorDataPresentation
        {
            get
            {
                return this._sensorDataPresentation;
            }

            set
            {
                if (this._sensorDataPresentation != value)
                {
                    this._sensorDataPresentation = value;
                    this.OnPropertyChanged("SensorDataPresentation", true);
                }
            }
        }

        public override bool SupportErrorBitwiseMask
        {
            get
            {
                // Returning false makes the base SetErrorBitMask reduce CA[8] to 0 or 1 instead of
                // keeping a 16-bit mask.
                return false; // always one bit... regardless of the version
            }
        }

        protected override void SerialAbsoluteAfterInit(bool initDefaults)
        {
            // CA[22] is passed as the error bit number and CA[23] as the error bit logic, the same
            // mapping that SerialAbsoluteAfterSave writes back.
            var caErrorBitMask = this.PageModel.ToolModel.GetBestParamValueAsInteger("CA[22]");
            var caErrorBitLocation = this.PageModel.ToolModel.GetBestParamValueAsInteger("CA[23]");
            var positionLSB = this.PageModel.ToolModel.GetBestParamValueAsInteger("CA[67]");
            var prtlclBits = this.GetProtocolBitsParamValue();
            // Protocol bits are applied first, so any ErrorBitNumber clamp caused by ProtocolBits
            // happens before SetErrorBits applies the loaded error bit.
            this.SetProtocolBits(prtlclBits, positionLSB);
            this.SetErrorBits(caErrorBitMask, caErrorBitLocation);

            this.GenericProtocolAfterInit(initDefaults);
        }

        /// <summary>
        /// Subclasses can take the bit count from another parameter. The default reads CA[66],
        /// which SaveProtocolBits writes.
        /// </summary>
        protected virtual int GetProtocolBitsParamValue()
        {
            return this.PageModel.ToolModel.GetBestParamValueAsInteger("CA[66]");
        }

        protected virtual void GenericProtocolAfterInit(bool initDefaults)
        {
        }

        protected override void SerialAbsoluteAfterSave()
        {
            this.PageModel.SafelyUpdateParamByFullName("CA[22]", this.ErrorBitNumber);
            this._paramsNames.Add("CA[22]");

            this.PageModel.SafelyUpdateParamByFullName("CA[67]", this.PositionLSBNumber);
            this._paramsNames.Add("CA[67]");

            // Error-bit logic and protocol bits go through virtual savers, so a subclass can
            // change or replace those writes. The hook runs last.
            this.SaveErrorBitsLogic();
            this.SaveProtocolBits();
            this.GenericProtocolAfterSave();
        }

        protected virtual void GenericProtocolAfterSave()
        {
        }

        protected virtual void SaveProtocolBits()
        {
            this.PageModel.SafelyUpdateParamByFullName("CA[66]", this.ProtocolBits);
            this._paramsNames.Add("CA[66]");
        }

        protected virtual void SaveErrorBitsLogic()
        {
            this.PageModel.SafelyUpdateParamByFullName("CA[23]", (int)this.ErrorBitLogic);
            this._paramsNames.Add("CA[23]");
        }

        /// <summary>
        /// Bit 1 of CA[60] is set for Gray code and cleared for binary. Other bits of ca60 are left
        /// as the caller passed them.
        /// </summary>
        protected override void SaveSensorSpecificConfiguration(ref int ca60)
        {
            if (this.SensorDataPresentation == DataPresentation.GrayCode)
            {
                ModelUtils.SetBit(ref ca60, 1);
            }
            else
            {
                ModelUtils.ClearBit(ref ca60, 1);
            }
        }

        protected override void SetSensorSpecificConfiguration(int ca60)
        {
            // Inverse of SaveSensorSpecificConfiguration: a set bit 1 reads as Gray code, a clear
            // bit as binary.
            this.SensorDataPresentation = ModelUtils.GetBit(ca60, 1) ? DataPresentation.GrayCode : DataPresentation.Binary;
        }
        
        /// <summary>
        /// Subclasses map the loaded CA[22]/CA[23] values and the protocol-bits/CA[67] values to
        /// the properties above. They are called once per init, protocol bits first.
        /// </summary>
        protected abstract void SetErrorBits(int errorBitNumber, int errorBitLogic);
        protected abstract void SetProtocolBits(int prtclBits, int positionLSBNumber);
    }
}
