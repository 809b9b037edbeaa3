/*
 * Checks double configuration values to be non-negative, and optionally rejects zero. The
 * attribute form gives the configuration system a validator built with the attribute's canBeZero
 * setting.
 */
using System;
using System.Configuration;
using draraLix.Resources;

namespace draraLix.Configuration
{
    public class PositiveDoubleValidator : ConfigurationValidatorBase
    {
        private bool canBeZero;

        public PositiveDoubleValidator(bool canBeZero)
        {
            this.canBeZero = canBeZero;
        }

        /// <summary>
        /// With no arguments, zero is accepted.
        /// </summary>
        public PositiveDoubleValidator()
        {
            canBeZero = true;
        }

        public override bool CanValidate(Type type)
        {
            return type == typeof(double);   
        }

        public override void Validate(object value)
        {
            // The value arrives boxed and is unboxed as a double, the only type CanValidate
            // accepts.
            var doubleValue = (double) value;
            // For example, -1.5 throws here, and 2.0 passes both checks. 0.0 passes unless
            // canBeZero is false, in which case the next branch throws.
            if (doubleValue < 0.0d)
            {
                throw new ArgumentException(string.Format(Messages.PositiveDoubleValidator_ValueMustBeNonNegative, doubleValue));   
            }
            else if (doubleValue == 0.0d && !canBeZero)
            {
                throw new ArgumentException(string.Format(Messages.NotNullDoubleValidator_ValueMustNotBeNull, doubleValue));   
            }
        }
    }

    public class PositiveDoubleValidatorAttribute : ConfigurationValidatorAttribute
    {
        private bool canBeZero;

        public PositiveDoubleValidatorAttribute()
        {
            this.canBeZero = true;
        }

        public PositiveDoubleValidatorAttribute(bool canBeZero)
        {
            this.canBeZero = canBeZero;
        }

        public override ConfigurationValidatorBase ValidatorInstance
        {
            get
            {
                // A new validator is built on each read, carrying the flag set by the constructor.
                return new PositiveDoubleValidator(canBeZero);
            }
        }

    }
}
