namespace draraLix.ComponentModel
{
	/// <summary>
	/// Provides a method of comparing items for mutual equality beyond <see cref="object.Equals(object)"/>.
	/// </summary>
	/// <remarks>
	/// This interface should not be used on mutable items' states; if the object references are mutid, they
	/// should be marked with the <see cref="NonUniqueAttribute"/> attribute.
	/// </remarks>
	public interface IUniqueId
	{
		/// <summary>
		/// Gets the immutable state which identifies this object.
		/// </summary>
		/// <remarks>
		///  Immutable states are those which may never change; this is typically implented as
		/// an <c>object</c> type to box up the members of this property.
		/// </remarks>
		object UniqueId { get; }
	}

	/// <summary>
	/// Provides a method of comparing items for mutual equality beyond <see cref="object.Equals(object)"/>.
	/// </summary>
	/// <remarks>
	/// This interface should not be used on mutable items' states; if the object references are mutid, they
	/// should be marked with the <see cref="NonUniqueAttribute"/> attribute.
	/// </remarks>
	public interface IUniqueId<T>
	{
		/// <summary>
		/// Gets the immutable state which identifies this object.
		/// </summary>
		/// <remarks>
		///  Immutable states are those which may never change; this is typically implented as
		/// an <c>object</c> type to box up the members of this property.
		/// </remarks>
		T UniqueId { get; }
	}
}
