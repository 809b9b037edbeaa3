/*
 * Adds a settable Cancel flag to ValueEventArgs so that handlers can veto an add or a remove.
 */
namespace BioWes.DataLayer.Client
{
	public class ValueCancelEventArgs
		: ValueEventArgs
	{
		public bool Cancel
		{
			get;
			set;
		}

		public ValueCancelEventArgs(Value value)
			: base(value)
		{
		}
	}
}
