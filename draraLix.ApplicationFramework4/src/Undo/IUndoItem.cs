/*
 * Titled action offering Undo, Redo, Commit, Repeat and a CanRepeat flag.
 */
namespace draraLix.ApplicationFramework4.Undo
{
	public interface IUndoItem
	{
		string	Title{ get; }

		void		Undo();

		void		Redo();

		bool	CanRepeat{ get; }

		void		Repeat();

		void		Commit();
	}
}
