/*
 * Attribute form of NotNullDoubleValidator; each read of ValidatorInstance returns a new
 * validator.
 */
using System.Configuration;

namespace draraLix.Configuration {
	public class NotNullDoubleValidatorAttribute : ConfigurationValidatorAttribute {


		public NotNullDoubleValidatorAttribute() {
		}


		public override ConfigurationValidatorBase ValidatorInstance
		{
			get { return new NotNullDoubleValidator(); }
        }

    }
}
