using SyreLio.Core.Base.Enums;

namespace SyreLio.Tuner.Model.Validation
{
    /// <summary>
    /// The comparison operators of CompareAttribute.
    /// </summary>
    public enum CompareOperator
    {
        equal,
        notEqual,
        greaterThan,
        lessThan,
        graterThanOrEqual,
        LessThanOrEqualTo,
    }
}
