/*
 * Pairs a command with the UI control that shows it, with a reference count starting at 1.
 */
using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Face
{
	public class CommandLink
	{
		public ICommand Command { get; internal set; }
		public int ReferenceCount { get; set; }
		public CommandControl Control { get; protected set; }

		/// <summary>
		/// The link's own ICommandOrder wins, then the command's, otherwise 0; an
		/// OrderedCommandLink built with order 5 returns 5 whatever its command says.
		/// </summary>
		public static int GetCommandOrder(CommandLink link)
		{
			int order = 0;

			//Wenn der Link ICommandOrder unterstuetzt, bekommt er das den Vorrang
			ICommandOrder commandOrder = link as ICommandOrder;
			if (commandOrder == null)
			{
				commandOrder = link.Command as ICommandOrder;
			}
			if (commandOrder != null)
			{
				order = commandOrder.Order;
			}

			return order;
		}

		public CommandLink(ICommand command, CommandControl control)
		{
			this.Command = command;
			this.Control = control;
			this.ReferenceCount = 1;
		}
	}
}
