/*
 * Port A quadrature encoder whose glitch filter is read from and written to CA[51].
 */
namespace SyreLio.Tuner.Model.Feedback.EncoderQuad
{
    public class EncoderQuadPortASensorModel : EncoderQuadSensorModel
    {
        public EncoderQuadPortASensorModel() : base(SensorID.EncoderQuadPortA)
        {
        }

        protected override string GlitchFilterParamName
        {
            get { return "CA[51]"; }
        }
    }
}
