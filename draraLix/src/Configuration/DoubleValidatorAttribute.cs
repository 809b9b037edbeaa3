/*
 * Attribute that holds a double range. Each read of ValidatorInstance builds a new DoubleValidator
 * from the current bounds, so changes made through MinValue or MaxValue apply to validators
 * created afterwards.
 */
using System.Configuration;

namespace draraLix.Configuration {
	public class DoubleValidatorAttribute : ConfigurationValidatorAttribute {

		private double minValue;
		private double maxValue;


		public DoubleValidatorAttribute(double minValue, double maxValue) {
            this.minValue = minValue;
            this.maxValue = maxValue;
		}


		public override ConfigurationValidatorBase ValidatorInstance
		{
			get { return new DoubleValidator(this.minValue, this.maxValue); }
		}

		public double MinValue
		{
            get { return this.minValue; }
			set { this.minValue = value; }
        }

		public double MaxValue
		{
            get { return this.maxValue; }
			set { this.maxValue = value; }
        }

    }

}
