/*
 * Models an EnDat sensor on port A that uses the serial absolute base unchanged, except that it
 * reports no bitwise error mask support.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Target.Model;

    public class SerialAbsoluteEnDatPortASensorModel : SerialAbsoluteSensorModel
    {
        public SerialAbsoluteEnDatPortASensorModel()
            : base(SensorID.SerialAbsoluteEnDatPortA)
        { }

        public override bool SupportErrorBitwiseMask
        {
            get { return false; }
        }
    }
}
