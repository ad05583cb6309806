/*
 * Base for pulse-and-direction style sensors. It holds the glitch filter and derives the integer
 * PulseWidth from it, with helpers that read and write that width under a parameter name supplied
 * by the subclass.
 */
using System;
using System.Linq.Expressions;

using System.ComponentModel.DataAnnotations;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Utils;

namespace SyreLio.Tuner.Model.Feedback.PulseAndDirection
{
    public class PulseAndDirectionSensorModel : SensorBaseModel
    {
        private double _glitchFilter;
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        protected PulseAndDirectionSensorModel(SensorID sensorID): base(sensorID)
        {
        }

        #endregion Constructors
        #region Parameters

        /// <summary>
        /// GlitchFilter property
        /// </summary>
        public double GlitchFilter
        {
            get { return _glitchFilter; }
            set
            {
                if (_glitchFilter != value)
                {
                    _glitchFilter = value;
                    OnPropertyChanged("GlitchFilter", true);
                }
            }
        }

        public int PulseWidth
        {
            get
            {
                // A near-zero filter reads as 0; otherwise the result is floor(2e9 /
                // GlitchFilter), so 500 gives 4,000,000.
                return MathUtils.AlmostEqual(GlitchFilter, 0) == true
                           ? 0
                           : (int) Math.Floor(2e+9/GlitchFilter);
            }
            set
            {
                // Inverse conversion kept to three decimals: 4,000,000 gives floor(2e12 / 4e6) /
                // 1000 = 500, and 0 clears the filter.
                GlitchFilter = MathUtils.AlmostEqual((float) value, 0) == true 
                    ? 0 
                    : Math.Floor(2e+12/value)/1000.0;
            }
        }

        protected void ReadPulseWidth(string caParam)
        {
            PulseWidth = PageModel.ToolModel.GetBestParamValueAsInteger(caParam);
        }

        protected void SavePulseWidth(string caParam)
        {
            PageModel.SafelyUpdateParamByFullName(caParam, PulseWidth);
            // Adds the name to _paramsNames, as every save step in these models does after writing
            // a parameter.
            _paramsNames.Add(caParam);
        }

        #endregion Parameters
    }
}
