/*
 * Lets implementers expose their TunerToolModel through a read-only property.
 */
namespace SyreLio.Tuner.Model
{
    public interface ITunerToolModelAggregator
    {
        TunerToolModel TunerToolModel { get; }    
    }
}
