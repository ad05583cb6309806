/*
 * Port B quadrature encoder model; the base class reads and writes its glitch filter through
 * CA[50].
 */
using System.Windows;

namespace SyreLio.Tuner.Model.Feedback.EncoderQuad
{
    public class EncoderQuadPortBSensorModel : EncoderQuadSensorModel
    {
        public EncoderQuadPortBSensorModel() : base(SensorID.EncoderQuadPortB)
        {
        }

        protected override string GlitchFilterParamName
        {
            get { return "CA[50]"; }
        }
    }
}
