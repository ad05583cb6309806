namespace SyreLio.Core.UI.WPF.UserUnits
{
    using System;

    /// <summary>
    ///     Represents object range validation rule.
    /// </summary>
    public class UserUnitsRangeValidationRule : RangeValidationRule
    {
        #region Methods

        /// <summary>
        ///     Get the boundry value that is validated against range.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        /// <returns>Value that will be validated against range</returns>
        protected override double? GetBoundValue(object value)
        {
            // The range bound arrives in raw units. It is divided by the same factor the converter
            // uses, so it is compared with what the user sees. A raw limit of 1000 with factor 4
            // becomes 250.
            double? boundValue = base.GetBoundValue(value);
            if (!boundValue.HasValue)
                return null;
            UserUnitsValidationRange rangeObject = Range as UserUnitsValidationRange;
            var factor = UserUnitsFormatConverter.FindFactor(rangeObject.SelectedDisplayUnits, rangeObject.DisplayUnitsFactor, rangeObject.UseDS402Units ,rangeObject.DS402UnitsFactor);
            boundValue = boundValue/factor;
            // Integer originals round the bound, so 1000 with factor 3 gives 333.
            if (rangeObject.OriginalTypeInt)
                boundValue = Math.Round(boundValue.Value);

            return boundValue;
        }

        #endregion
    }
}
