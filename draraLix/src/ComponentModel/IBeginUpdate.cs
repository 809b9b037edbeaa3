namespace draraLix.ComponentModel
{
	/// <summary>
	/// Provides the ability to prevent multiple changed events from firing while multiple
	/// setting changes must occur.  These mechanism is similar to the .NET's  <see cref="ISupportInitialize">ISupportInitialize</see>
	/// interface, but no <c>Begin*<em>x</em>*</c> methods are being provided.
	/// </summary>
	public interface IBeginUpdate
	{
		/// <summary>
		/// Places the options database in a state where property changes do not fire until the properties
		/// are finalized (through calls to <see cref="EndUpdate()">EndUpdate</see>).
		/// </summary>
		void BeginUpdate();

		/// <summary>
		/// Places the options database back into a state where property changes.  This method also
		/// ends the filtering of the properties changed event so that property changes fire immediately.
		/// </summary>
		void EndUpdate();
	}
}
