using System;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client {
	/// <summary>
	/// Exception thrown, if the minimum value of a property is reached.
	/// </summary>
	public class DecimalMinValueReachedException:DataLayerException {

		/// <summary>
		/// Gets the actual value of the property.
		/// </summary>
		public decimal ActualValue { get; private set; }
		
		/// <summary>
		/// Gets the property's min. value.
		/// </summary>
		public decimal MinValue {get; private set;}

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		public string PropertyName { get; private set; }

		/// <summary>
		/// Gets the type of the object.
		/// </summary>
		public Type ObjectType { get; private set; }

		/// <summary>
		/// Initializing.
		/// </summary>
		/// <param name="actualValue">The actual value of the property.</param>
		/// <param name="minValue">Min. value of the property.</param>
		public DecimalMinValueReachedException(Type objectType, String propertyName, decimal actualValue, decimal minValue):
            base(String.Empty)
        {
			ObjectType = objectType;
			PropertyName = propertyName;
			ActualValue = actualValue;			
			MinValue = minValue;
		}

		/// <summary>
		/// Gets the exception's message.
		/// </summary>
		public override string Message {
			get {
				return String.Format( Messages.DataLayer_DecimalMinValueReached, ObjectType, PropertyName, ActualValue, MinValue );
			}
		}
	}
}
