/*
 * Exception for a string property value that exceeded its maximum length, carrying the object
 * type, property name, actual length and limit.
 */
using System;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client
{
  public class StringLengthExceededException : DataLayerException
  {
    public int ActualLength { get; private set; }
    public int MaxLength { get; private set; }
    public string PropertyName { get; private set; }
    public Type ObjectType { get; private set; }

    public StringLengthExceededException(Type objectType, string propertyName, int actualLength, int maxLength)
      : base(string.Empty)
    {
      PropertyName = propertyName;
      ActualLength = actualLength;
      MaxLength = maxLength;
      ObjectType = objectType;
    }

    public override string Message
    {
      get
      {
        // Formatted on every read from the resource text, with arguments in the order type, name,
        // actual length, maximum.
        return string.Format(
          Messages.DataLayer_MaximumStringLengthExceeded, 
          ObjectType, PropertyName, ActualLength, MaxLength);
      }
    }
  }
}
