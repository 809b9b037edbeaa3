  /*
   * Carries the Value that an add or remove event is about.
   */
  using System;

namespace BioWes.DataLayer.Client
{
	public class ValueEventArgs
		: System.EventArgs
	{
		public Value Value
		{
			get;
			protected set;
		}

		public ValueEventArgs(Value value)
		{
			Value = value;
		}
	}
}
