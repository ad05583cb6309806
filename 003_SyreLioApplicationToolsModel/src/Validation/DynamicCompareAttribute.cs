/*
 * Comparison validation attributes that run the base CompareAttribute check only when conditions
 * read by reflection from other properties hold. PWMEmulationCompareAttribute compares only while
 * the wave type is PWM_50 or PWM_100. PWMSourceCompareAttribute first tests the PWM source and
 * then passes to that check, so the source and the wave type must both qualify before any
 * comparison runs; otherwise the result is success.
 */
using SyreLio.ApplicationTools.Model.Emulation;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Validation;
using System;
using System.Reflection;

namespace SyreLio.ApplicationTools.Model.Validation
{
    public class PWMEmulationCompareAttribute : CompareAttribute
    {
        /// <summary>
        /// Names the property of the validated object that holds its EmulationWaveType.
        /// </summary>
        private String _waveTypePropertyName;

        public PWMEmulationCompareAttribute(CompareOperator compareOperator,
                            String compareToPropertyName,
                            Type paramResourceType,
                            String paramResourceName,
                            String waveTypePropertyName)
            : base(compareOperator, compareToPropertyName, paramResourceType, paramResourceName)
        {
            this._waveTypePropertyName = waveTypePropertyName;
        }

        protected override System.ComponentModel.DataAnnotations.ValidationResult IsValid(object value, System.ComponentModel.DataAnnotations. ValidationContext validationContext)
        {
            // The named property is looked up on the runtime type of the validated object and must
            // hold an EmulationWaveType, because the cast unboxes exactly that type.
            PropertyInfo waveTypeProp = validationContext.ObjectType.GetProperty(_waveTypePropertyName);
            EmulationWaveType waveTypePropValue = (EmulationWaveType)waveTypeProp.GetValue(validationContext.ObjectInstance, null);
            // Any other wave type, Disabled or Quadrature for example, passes without comparison.
            if (waveTypePropValue == EmulationWaveType.PWM_50 || waveTypePropValue == EmulationWaveType.PWM_100)
                return base.IsValid(value, validationContext);
            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }
    }

    public class PWMSourceCompareAttribute : PWMEmulationCompareAttribute
    {
        /// <summary>
        /// Selects which PWM source group enables the comparison: the velocity sources when true,
        /// all other sources when false.
        /// </summary>
        private bool _isVelocity;
        private String _pwmSourcePropertyName;

        public PWMSourceCompareAttribute(CompareOperator compareOperator,
                            String compareToPropertyName,
                            Type paramResourceType,
                            String paramResourceName,
                            String waveTypePropertyName,
                            String pwmSourcePropertyName,
                            bool isVelocity)
            : base(compareOperator, compareToPropertyName, paramResourceType, paramResourceName, waveTypePropertyName)
        {
            this._pwmSourcePropertyName = pwmSourcePropertyName;
            this._isVelocity = isVelocity;
        }

        protected override System.ComponentModel.DataAnnotations.ValidationResult IsValid(object value, System.ComponentModel.DataAnnotations.ValidationContext validationContext)
        {
            PropertyInfo pwmSourceProp = validationContext.ObjectType.GetProperty(_pwmSourcePropertyName);
            PWMSource pwmSourceValue = (PWMSource)pwmSourceProp.GetValue(validationContext.ObjectInstance, null);
            // For example, with _isVelocity true, Velocity leads to a comparison and
            // CurrentCommand passes; with _isVelocity false, Current leads to a comparison and
            // VelocityCommand passes.
            if ((_isVelocity && (pwmSourceValue == PWMSource.Velocity || pwmSourceValue == PWMSource.VelocityCommand)) ||
                (!_isVelocity && (pwmSourceValue != PWMSource.Velocity && pwmSourceValue != PWMSource.VelocityCommand)))
            {
                // The base call applies the wave type condition before CompareAttribute compares
                // the values.
                return base.IsValid(value, validationContext);    
            }
            return System.ComponentModel.DataAnnotations.ValidationResult.Success;
        }
    }
}
