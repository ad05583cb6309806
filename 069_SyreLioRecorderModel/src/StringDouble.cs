/*
 * Pairs a number with its display text. ToString returns the text, so list controls show it.
 */
namespace SyreLio.Recorder.Model
{
    public class StringDouble
    {
        public double value { get; set; }
        public string DisplayValue { get; set; }

        public override string ToString()
        {
            return DisplayValue;
        }
    }
}
