using SyreLio.Core.Base.Enums;

namespace SyreLio.Tuner.Model.Validation
{
    /// <summary>
    /// Only five operators exist; there is no less than or equal.
    /// </summary>
    public enum CompareOperator
    {
        equal,
        notEqual,
        greaterThan,
        lessThan,
        graterThanOrEqual,
    }
}
