/*
 * Command link with an order fixed at construction; GetCommandOrder prefers it over the command's
 * own order.
 */
using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Face
{
	public class OrderedCommandLink : CommandLink, ICommandOrder
	{
		private int _order;

		public OrderedCommandLink(ICommand command, CommandControl control, int order)
			: base(command, control)
		{
			this._order = order;
		}

		public int Order
		{
			get
			{
				return this._order;
			}
		}
	}
}
