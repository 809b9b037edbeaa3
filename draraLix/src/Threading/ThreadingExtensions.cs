using System;
using System.ComponentModel;

namespace draraLix.Threading
{
	/// <summary>
	/// Provides methods for executing multicast delegates asynchronously.
	/// </summary>
	public static class ThreadingExtensions
	{
        /// <summary>
        /// Provides a thread-safe execution of the given <see cref="MulticastDelegate" />, <paramref name="multicastDelegate" />,
        /// by synchronously executing each delegate of the multicast delegate, where the delegate's target implements
        /// <see cref="ISynchronizeInvoke" />.
        /// </summary>
        /// <param name="multicastDelegate">A delegate subclassing the <see cref="MulticastDelegate" /> type.</param>
        /// <param name="args">A list of arguments for the given delegate.</param>
		public static void SynchronizedInvoke(this MulticastDelegate multicastDelegate, params object[] args)
		{
			// Each target in the invocation list is handled separately, and an exception from one
			// stops the rest.
			foreach(Delegate @delegate in multicastDelegate.GetInvocationList())
			{
				ISynchronizeInvoke invocatable = @delegate.Target as ISynchronizeInvoke;
				// Targets without ISynchronizeInvoke, including static methods whose Target is
				// null, run on the caller's thread, and DynamicInvoke wraps their exceptions in
				// TargetInvocationException.
				if(invocatable == null) @delegate.DynamicInvoke(args);
				else invocatable.Invoke(@delegate, args);
			}
		}

		/// <summary>
		/// Provides a thread-safe execution of the given <see cref="MulticastDelegate" />, <paramref name="multicastDelegate" />,
		/// by asynchronously executing each delegate of the multicast delegate, where the delegate's target implements
		/// <see cref="ISynchronizeInvoke" />.
		/// </summary>
		/// <param name="multicastDelegate">A delegate subclassing the <see cref="MulticastDelegate" /> type.</param>
		/// <param name="args">A list of arguments for the given delegate.</param>
		public static void SynchronizedBeginInvoke(this MulticastDelegate multicastDelegate, params object[] args)
		{
			foreach(Delegate @delegate in multicastDelegate.GetInvocationList())
			{
				ISynchronizeInvoke invocatable = @delegate.Target as ISynchronizeInvoke;
				// Only marshalled targets run asynchronously; the others still run synchronously
				// here, and the IAsyncResult from BeginInvoke is discarded.
				if(invocatable == null) @delegate.DynamicInvoke(args);
				else invocatable.BeginInvoke(@delegate, args);
			}
		}
	}
}
