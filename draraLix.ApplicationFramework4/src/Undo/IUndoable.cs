/*
 * Exposes an object's UndoManager through one read-only property.
 */
namespace draraLix.ApplicationFramework4.Undo
{
	public interface IUndoable
	{
		UndoManager		UndoManager{ get; }
	}
}
