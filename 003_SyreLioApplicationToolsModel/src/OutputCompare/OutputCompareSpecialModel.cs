/*
 * Holds the four timing values of the special output-compare mode and writes each value as two
 * device parameters. Each value is split into its low eight bits and its next four bits, which
 * covers the 1 to 4095 range of twelve bits. The base is built with output number -1, so any
 * mapped command would use offset 20.
 */
using SyreLio.Tuner.Model.Validation;
using System.ComponentModel.DataAnnotations;
using System;

namespace SyreLio.ApplicationTools.Model.OutputCompare { 
    public class OutputCompareSpecialModel : OutputCompareModelBase {

 

        private OutputCompareSpecialModeSelection _SpecialModeSelection;
        private int _t1;
        private int _t2;
        private int _t3;
        private int _t4;

        public OutputCompareSpecialModel()
            : base(-1)//OCNumber=-1
        {
        }



        public OutputCompareSpecialModeSelection SpecialModeSelection
        {
            get { return _SpecialModeSelection; }
            set
            {
                // No equality check, so every assignment raises the change, even when the value is
                // unchanged.
                _SpecialModeSelection = value;
                RaisePropertyChanged("SpecialModeSelection");
            }
        }


        [Range(1, 4095)]
        [Param("ZZ[49]")]
        public int T1
        {
            get { return _t1; }
            set
            {
                _t1 = value;
                RaisePropertyChanged("T1");
                // Example: 1000 is 0x3E8, so ZZ[49] gets 0xE8 (232) and ZZ[50] gets 3. Bits above
                // the twelfth are dropped, so 5000 (0x1388) is written as 0x88 and 3. Each
                // RaiseParameterChanged also raises a property change for T1, so one assignment
                // notifies T1 three times.
                RaiseParameterChanged("T1", "ZZ[49]", _t1 & 0xFF);
                RaiseParameterChanged("T1", "ZZ[50]", (_t1 >> 8) & 0x0F);
            }
        }

        
        [Range(1, 4095)]
        public int T2
        {
            get { return _t2; }
            set
            {
                _t2 = value;
                RaisePropertyChanged("T2");
                // T2, T3 and T4 use the same split into consecutive register pairs, from ZZ[51] to
                // ZZ[56].
                RaiseParameterChanged("T2", "ZZ[51]", _t2 & 0xFF);
                RaiseParameterChanged("T2", "ZZ[52]", (_t2 >> 8) & 0x0F);
            }
        }

        [Range(1, 4095)]
        public int T3
        {
            get { return _t3; }
            set
            {
                _t3 = value;
                RaisePropertyChanged("T3");
                RaiseParameterChanged("T3", "ZZ[53]", _t3 & 0xFF);
                RaiseParameterChanged("T3", "ZZ[54]", (_t3 >> 8) & 0x0F);
            }
        }

        [Range(1, 4095)]
        public int T4
        {
            get { return _t4; }
            set
            {
                _t4 = value;
                RaisePropertyChanged("T4");
                RaiseParameterChanged("T4", "ZZ[55]", _t4 & 0xFF);
                RaiseParameterChanged("T4", "ZZ[56]", (_t4 >> 8) & 0x0F);
            }
        }
    }

}
