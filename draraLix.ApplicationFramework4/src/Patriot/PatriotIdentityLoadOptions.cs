/*
 * Combinable bit flags where each option except None has its own bit, e.g. ThrowIfNoDatabase |
 * LogIfNoDatabase equals 10.
 */
using System;

namespace draraLix.ApplicationFramework4.Patriot
{
	[Flags]
	public enum PatriotIdentityLoadOptions
	{
		None					= 0,
		SubstituteAlways		= (1 << 0),
		ThrowIfNoDatabase		= (1 << 1),
		SubstituteIfNoDatabase	= (1 << 2),
		LogIfNoDatabase			= (1 << 3),
		ThrowIfNotFound			= (1 << 4),
		SubstituteIfNotFound	= (1 << 5),
		LogIfNotFound			= (1 << 6)
	}
}
