/*
 * Class attribute that records the type a serializer class handles and exposes it through
 * SerializedType; subclasses of the marked class do not inherit it.
 */
using System;

namespace Pelmelio.Serialization
{
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public class CustomSerializerAttribute : Attribute
  {
    #region Private Fields
    Type serialicedType;
    #endregion

    #region Public Properties
    public Type SerializedType => serialicedType;
    #endregion

    #region Constructors
    public CustomSerializerAttribute(Type type)
    {
      serialicedType = type;
    }
    #endregion
  }
}
