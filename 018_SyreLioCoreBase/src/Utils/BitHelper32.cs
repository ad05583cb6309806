using System;


namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// Facilita operazioni di bit su valori a 32 bit.
    /// </summary>
    public class BitHelper32
    {
        /// <summary>
        /// Initializza una nuova instanza mediante lo stato delle flag
        /// definito dal parametro del metodo.
        /// </summary>
        /// <param name="val">Valore a 32 bit dello stato delle flag.</param>
        public BitHelper32(uint val)
        {
            // Flag and Value share one store; Value casts to and from the Flag enum.
            Value = val;
        }

        /// <summary>
        /// Initializza una nuova instanza mediante lo stato delle flag
        /// definito dal parametro del metodo.
        /// </summary>
        /// <param name="val">array di byte dello stato delle flag.</param>
        public BitHelper32(byte[] val)
        {
            // Reads the first four bytes in machine byte order; null or fewer than four bytes
            // gives 0.
            Value = Uint32FromByteArray(val);
        }

        /// <summary>
        /// Initializza una nuova instanza mediante lo stato delle flag
        /// definito dal parametro del metodo.
        /// </summary>
        /// <param name="val">stato delle flag.</param>
        public BitHelper32(Flag val)
        {
            // All other constructors end here via Value or this(...).
            Flag = val;
        }

        /// <summary>
        /// Initializza una nuova instanza con tutte le falg poste al valore
        /// di default.
        /// </summary>
        public BitHelper32() : this(Flag.Clear)
        { }

        /// <summary>
        /// Inizializza una nuova istanza mediante il valore spedificato.
        /// </summary>
        /// <param name="val">Valore a 32 bit delle flag.</param>
        public BitHelper32(float val) : this(SingleToUInt32(val))
        { }

        /// <summary>
        /// Inizializza una nuova istanza mediante il valore spedificato.
        /// </summary>
        /// <param name="val">Valore a 32 bit delle flag.</param>
        public BitHelper32(int val) : this((uint)val)
        { }

        /// <summary>
        /// Restituisce o imposta il valore delle flag mediante l'enumerazione
        /// Flags.
        /// </summary>
        public Flag Flag { get; set; }

        /// <summary>
        /// Restituisce o imposta il valore delle flag mediante un valore
        /// a 32 bit.
        /// </summary>
        public uint Value
        {
            get
            {
                return (uint)Flag;
            }

            set
            {
                Flag = (Flag)value;
            }
        }

        /// <summary>
        /// Verifica se il bit in posizione specificata dal parametro ha valore
        /// diverso da zero.
        /// </summary>
        /// <param name="bitNumber">indice stabilito dal metodo.</param>
        /// <returns>Vero se il bit ha valore diverso da zero, altrimenti falso.</returns>
        public bool IsBitSet(int bitNumber)
        {
            // Il metodo mediante l'operazione AND verifica se il bit alla
            // posizione specificata dal parametro bitNumber è attivo.
            uint mask = (uint)1 << bitNumber;
            // bitNumber is taken modulo 32 by C# shifts, so 32 tests bit 0 again.
            return (Value & mask) == mask;
        }

        /// <summary>
        /// Imposta a uno il bit nella posizione specificata dal parametro.
        /// </summary>
        /// <param name="bitNumber">Bit in posizione delimitata.</param>
        public void SetBit(int bitNumber)
        {
            // Il metodo mediante l'operazione OR mette a uno il bit in posizione
            // stabiliti dal parametro bitNumber.
            uint mask = (uint)1 << bitNumber;
            // Same wrap rule: bitNumber 33 sets bit 1.
            Value = Value | mask;
        }

        /// <summary>
        /// Imposta a zero il bit nella posizione specificata dal parametro.
        /// </summary>
        /// <param name="bitNumber">Bit in posizione delimitata.</param>
        public void ClearBit(int bitNumber)
        {
            // Il metodo mediante l'operazione AND azzera il bit in posizione
            // stabiliti dal parametro bitNumber.
            uint mask = (uint)1 << bitNumber;
            Value = Value & (~mask);
        }

        /// <summary>
        /// Inverte lo stato del bit a pogizione selezionata.
        /// </summary>
        /// <param name="bitNumber">Indice del bit selezionato.</param>
        public void ToggleBit(int bitNumber)
        {
            // Il metodo mediante l'operazione XOR inverte il bit
            // nella posizione delimitata dal parametro bitNumber.
            uint mask = (uint)1 << bitNumber;
            Value = Value ^ mask;
        }

        /// <summary>
        /// Restituisce una porzione dell'array di bit delimitata dal primo
        /// bit indicato dal parametro.
        /// </summary>
        /// <param name="firstBitIndex">indice del primo bit.</param>
        /// <returns>Stringa di bit.</returns>
        public uint GetSubSet(int firstBitIndex)
        {
            // Shifts bits from firstBitIndex down to bit 0, e.g. value 0xF0 from index 4 gives
            // 0x0F.
            BitHelper32 helper = new BitHelper32();
            for (int i = firstBitIndex, j = 0; i < 32; i++, j++)
            {
                if (IsBitSet(i))
                    helper.SetBit(j);
            }

            return helper.Value;
        }

        /// <summary>
        /// Restituisce una porzione dell'array di bit delimitata da l primo
        /// e dal numero del bit indicati dai parametri del metodo.
        /// </summary>
        /// <param name="firstBitIndex">indice del primo bit</param>
        /// <param name="bitsNumber">numero di bit</param>
        public uint GetSubSet(int firstBitIndex, int bitsNumber)
        {
            BitHelper32 helper = new BitHelper32();
            // Copies at most bitsNumber bits, e.g. 0b110100 from index 2 with 3 bits gives 0b101.
            for (int i = firstBitIndex, j = 0; i < 32 && j < bitsNumber; i++, j++)
            {
                if (IsBitSet(i))
                    helper.SetBit(j);
            }

            return helper.Value;
        }

        /// <summary>
        /// Imposta il valore dei bit contenuti nel parametro bits a partire
        /// dalla posizione definita dal primo bit.
        /// </summary>
        public void SetSubSet(int firstBitIndex, uint bits)
        {
            BitHelper32 helper = new BitHelper32(bits);
            // Writes every bit from firstBitIndex to 31, so higher bits missing from bits are
            // cleared.
            for (int i = firstBitIndex, j = 0; i < 32; i++, j++)
            {
                if (helper.IsBitSet(j))
                    SetBit(i);
                else
                    ClearBit(i);
            }
        }

        /// <summary>
        /// Imposta il valore dei bit contenuti nel parametro bits a partire
        /// dalla posizione definita dal primo bit e lungm le posizioni
        /// definite dal numero di bit.
        /// </summary>
        /// <param name="firstBitIndex">prima posizione</param>
        /// <param name="bitsNumber">numero di posizioni</param>
        /// <param name="bits">valore dei bit da utilizzare.</param>
        public void SetSubSet(int firstBitIndex, int bitsNumber, uint bits)
        {
            BitHelper32 helper = new BitHelper32(bits);
            // Only bitsNumber positions change; bits above that count in bits are ignored.
            for (int i = firstBitIndex, j = 0; i < 32 && j < bitsNumber; i++, j++)
            {
                if (helper.IsBitSet(j))
                    SetBit(i);
                else
                    ClearBit(i);
            }
        }

        // ============================================================================
        // UInt16 CombineUInt16()
        // ----------------------------------------------------------------------------
        // Metodo statico che restiuisce un valore a 16 bit combinando il
        // parametro low e hi.
        // ----------------------------------------------------------------------------
        // parametro
        //	lo    8-bit value
        // ----------------------------------------------------------------------------
        // return
        //  valore a 16 bit.
        // ============================================================================
        public static UInt16 CombineUInt16(byte hi, byte lo)
        {
            // e.g. hi 0x12, lo 0x34 gives 0x1234.
            return (UInt16)((hi << 8) | lo);
        }

        // ============================================================================
        // UInt32 CombineUInt32()
        // ----------------------------------------------------------------------------
        // Metodo statico che restituisce un valore a 32 bit combinando il
        // parametro lo e il parametro hi.
        // ----------------------------------------------------------------------------
        // parametro
        //	lo    16-bit value
        // ----------------------------------------------------------------------------
        // return
        //  valore a 32 bit.
        // ============================================================================
        public static UInt32 CombineUInt32(UInt16 hi, UInt16 lo)
        {
            // hi is promoted to int, so a hi of 0x8000 or more gives a negative int whose bits the
            // cast keeps, e.g. 0x8000, 0x0001 gives 0x80000001.
            return (UInt32)((hi << 16) | lo);
        }

        // ============================================================================
        // UInt32 HiWord32()
        // -------------------------------------------------------------------
        //
        // Itrazione della prima parte di un word 32 bit.
        // -------------------------------------------------------------------
        // Parametri :
        //  val : dato a 32 bit da cui estrarre la prima parte.
        // -------------------------------------------------------------------
        // Valore restituito : la prima parte di val.
        // ============================================================================
        public static UInt32 HiWord32(UInt32 val)
        {
            // Both branches give the same result, since a shifted uint has no sign fill: e.g.
            // 0x80010000 gives 0x8001.
            if ((val & 0x80000000) != 0x80000000)
                return ((val >> 16) & 0xFFFF);
            else
                return (val >> 16);
        }

        // ============================================================================
        // UInt32 LoWord32()
        // -------------------------------------------------------------------
        // Estrazione della seconda parte di un word 32 bit.
        // -------------------------------------------------------------------
        // Parametri :
        //  val : dato a 32 bit da cui estrarre la seconda parte.
        // -------------------------------------------------------------------
        // Valore restituito : la seconda parte di val.
        // ============================================================================
        public static UInt32 LoWord32(UInt32 val)
        {
            return (val & 0xFFFF);
        }

        public static UInt64 CombineUInt64(UInt32 hi, UInt32 lo)
        {
            // Addition equals OR here because lo fits in the low 32 bits cleared by the shift.
            return ((UInt64)hi << 32) + lo;
        }
        public static UInt32 HiWord64(UInt64 val)
        {
            return (UInt32)(val >> 32);
        }
        public static UInt32 LoWord64(UInt64 val)
        {
            return (UInt32)val;
        }

        public static UInt32 SingleToUInt32(float val)
        {
            // Keeps the raw IEEE 754 bits rather than converting the number, e.g. 1.0f gives
            // 0x3F800000.
            byte[] bin = BitConverter.GetBytes(val);
            return BitConverter.ToUInt32(bin, 0);
        }

        public static float UInt32ToSingle(UInt32 val)
        {
            byte[] bin = BitConverter.GetBytes(val);
            return BitConverter.ToSingle(bin, 0);
        }

        public static Int16 Int16FromByteArray(byte[] val)
        {
            // Short or null input returns 0, which looks the same as a real zero value.
            if (val != null && val.Length >= 2)
                return BitConverter.ToInt16(val, 0);
            else
                return 0;
        }

        public static Int32 Int32FromByteArray(byte[] val)
        {
            if (val != null && val.Length >= 4)
                return BitConverter.ToInt32(val, 0);
            else
                return 0;
        }

        public static UInt16 Uint16FromByteArray(byte[] val)
        {
            if (val != null && val.Length >= 2)
                return BitConverter.ToUInt16(val, 0);
            else
                return 0;
        }

        public static UInt32 Uint32FromByteArray(byte[] val)
        {
            if (val != null && val.Length >= 4)
                return BitConverter.ToUInt32(val, 0);
            else
                return 0;
        }
    }
}
