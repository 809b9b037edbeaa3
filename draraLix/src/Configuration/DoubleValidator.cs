/*
 * Range check for double configuration values: Validate unboxes the value and throws
 * ArgumentException with a formatted message when it lies outside minValue to maxValue, both
 * bounds inclusive.
 */
using System;
using System.Configuration;

namespace draraLix.Configuration
{
    public class DoubleValidator : ConfigurationValidatorBase
    {

        private double minValue;
        private double maxValue;


        public DoubleValidator(double minValue, double maxValue) {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }


        public override bool CanValidate(Type type) {
            return type == typeof(double);
        }

        public override void Validate(object value) {
            // A boxed value of any other type, int included, fails this cast with
            // InvalidCastException.
            double v = (double)value;
            // With bounds 0 and 1, the value 1.0 passes and 1.5 gets the too-high message.
            if (v > maxValue) {
                throw new ArgumentException(string.Format(Resources.Messages.DoubleValidator_ValueTooHigh, v, maxValue));
            }
            if (v < minValue) {
                throw new ArgumentException(string.Format(Resources.Messages.DoubleValidator_ValueTooLow, v, minValue));
            }
        }


    }

}
