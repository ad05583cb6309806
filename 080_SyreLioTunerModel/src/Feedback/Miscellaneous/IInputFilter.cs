/*
 * Contract for feedback inputs that carry a filter type, a filter frequency and a second filter
 * parameter.
 */
namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public interface IInputFilter
    {
        InputFilterType InputFilterType { get; set; }

        float InputFilterFrequency { get; set; }

        float InputFilterSecondParam { get; set; }
    }
}
