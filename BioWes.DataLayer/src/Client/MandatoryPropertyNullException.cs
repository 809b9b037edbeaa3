using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Occurs when a mandatory, non-nullable property does not contain a value.
    /// </summary>
    public class MandatoryPropertyNullException : DataLayerException
    {
        /// <summary>
        /// Name of property that does not ahve assigned a value.
        /// </summary>
        /// <value>The name of the mandatory property.</value>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Type of the object that wraps the property.
        /// </summary>
        public Type ObjectType { get; private set; }

        /// <summary>
        /// Instantiates a new <see cref="MandatoryPropertyNullException" />.
        /// </summary>
        /// <param name="objectType">Type of the object that wraps the property.</param>
        /// <param name="propertyName">Name of property that does not ahve assigned a value.</param>
        public MandatoryPropertyNullException(Type objectType, string propertyName) : base(string.Empty)
        {
            // The base class receives an empty message; the text is built on demand from these two
            // values in Message.
            ObjectType = objectType;
            PropertyName = propertyName;
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        /// <returns>An error object message.</returns>
        public override string Message
        {
            get
            {
                // The resource format takes the type as {0} and the property name as {1}, for
                // example FileRelation and "FileA".
                return string.Format(Resources.Messages.DataLayer_MandatoryPropertyNull, ObjectType, PropertyName);
            }
        }
    }
}
