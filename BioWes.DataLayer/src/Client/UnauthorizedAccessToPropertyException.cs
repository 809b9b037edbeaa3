/*
 * Exception naming the object type and property the current user may not access.
 */
using System;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client
{
  public class UnauthorizedAccessToPropertyException : DataLayerException
  {
    public string PropertyName { get; private set; }
    public Type ObjectType { get; private set; }

    public UnauthorizedAccessToPropertyException(Type objectType, string propertyName)
      : base(string.Empty)
    {
      ObjectType = objectType;
      PropertyName = propertyName;
    }

    public override string Message
    {
      get
      {
        // The base gets an empty message; this override formats the resource text from type and
        // name.
        return string.Format(Messages.DataLayer_UnauthorizedAccessToPropertyInDatabaseType, ObjectType, PropertyName);
      }
    }
  }
}
