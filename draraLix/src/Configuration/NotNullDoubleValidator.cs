/*
 * Rejects a double configuration value equal to zero with ArgumentException; any other double
 * passes.
 */
using System;
using System.Configuration;

namespace draraLix.Configuration {
	public class NotNullDoubleValidator : ConfigurationValidatorBase {


		public NotNullDoubleValidator() {
		}


		public override bool CanValidate(Type type) {
			return type == typeof (double);
		}

		public override void Validate(object value) {
			double v = (double)value;
			// Negative zero compares equal to 0.0, so it is rejected too.
			if (v == 0.0) {
				throw new ArgumentException(string.Format(Resources.Messages.NotNullDoubleValidator_ValueMustNotBeNull, v));
			}
		}

	}
}
