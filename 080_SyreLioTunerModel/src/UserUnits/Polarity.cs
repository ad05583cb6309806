/*
 * Direction sense for user units; Straight is 0 and the default.
 */
namespace SyreLio.Tuner.Model.UserUnits
{
    public enum Polarity
    { 
        Straight,
        Reversed
    }
}
