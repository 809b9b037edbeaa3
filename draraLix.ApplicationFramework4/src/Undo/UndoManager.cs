using System;
using System.Collections;
using System.Collections.Generic;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Undo
{
    /// <summary>
    /// Manages undo operations by maintaining an undo and a redo stack.
    /// </summary>
    public class UndoManager
    {
        /// <summary>
        /// Initial limit of each stack; Push drops the oldest item beyond this.
        /// </summary>
        const int DefaultCapacity = 20;

        UndoStack _undoStack;
        UndoStack _redoStack;

        /// <summary>
        /// Gets the undo stack.
        /// </summary>
        /// <value>The undo stack.</value>
        public UndoStack UndoStack
        {
            get { return _undoStack; }
        }

        /// <summary>
        /// Gets the redo stack.
        /// </summary>
        /// <value>The redo stack.</value>
        public UndoStack RedoStack
        {
            get { return _redoStack; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoManager"/> class.
        /// </summary>
        public UndoManager()
        {
            // Undo and redo stacks always share the same capacity; see Capacity.
            this._undoStack = new UndoStack(this, DefaultCapacity);
            this._redoStack = new UndoStack(this, DefaultCapacity);
        }

        /// <summary>
        /// Gets or sets the capacity of the undo resp. redo stack.
        /// </summary>
        /// <value>The capacity of the undo resp. redo stack.</value>
        public int Capacity
        {
            // Reports List capacity, which after the setter equals the requested value.
            get { return this._undoStack.Capacity; }
            set
            {
                // Shrinking trims the oldest items from both stacks.
                this._undoStack.Capacity = value;
                this._redoStack.Capacity = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an undo action is available.
        /// </summary>
        /// <value><c>true</c> if an undo action is available; otherwise, <c>false</c>.</value>
        public bool CanUndo
        {
            get { return this._undoStack.Count > 0; }
        }

        /// <summary>
        /// Runs one or more undo operations from the undo stack.
        /// </summary>
        /// <param name="depth">The number of undo operations to be executed.</param>
        public void Undo(int depth = 1)
        {
            // A depth of zero or less does nothing; a depth larger than the stack stops once the
            // stack is empty.
            while (depth > 0)
            {
                IUndoItem item = this._undoStack.Pop();
                if (item == null)
                    break;
                // If Undo throws, the item is already popped and is lost from both stacks.
                item.Undo();
                this._redoStack.Push(item);
                depth -= 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a redo action is available.
        /// </summary>
        /// <value><c>true</c> if a redo action is available; otherwise, <c>false</c>.</value>
        public bool CanRedo
        {
            get { return this._redoStack.Count > 0; }
        }

        /// <summary>
        /// Runs one or more redo operations from the redo stack.
        /// </summary>
        /// <param name="depth">The number of redo operations to be executed.</param>
        public void Redo(int depth = 1)
        {
            // Returns before committing so that a Redo with nothing to redo leaves the top undo
            // item repeatable.
            if (!this.CanRedo)
                return;

            // when the undo stack has items, make sure the top item can be repeated
            // without another operation being recorded on the stack
            if (this._undoStack.Count > 0)
                this._undoStack.Peek().Commit();

            // Each redone item goes back onto the undo stack, so alternating Undo and Redo moves
            // items between the two stacks without losing them.
            while (depth > 0)
            {
                IUndoItem item = this._redoStack.Pop();
                if (item == null)
                    break;
                item.Redo();
                this._undoStack.Push(item);
                depth -= 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a repeat operation is available.
        /// </summary>
        /// <value><c>true</c> if a repeat operation is available; otherwise, <c>false</c>.</value>
        public bool CanRepeat
        {
            get
            {
                IUndoItem item = this._undoStack.Peek();
                return (item != null && item.CanRepeat);
            }
        }

        /// <summary>
        /// Repeats the last undo operation.
        /// </summary>
        /// <returns><c>true</c> if the operation was repeated; otherwise <c>false</c>.</returns>
        public bool Repeat()
        {
            IUndoItem item = this._undoStack.Peek();
            if (item != null && item.CanRepeat)
            {
                // Commit first so the repeat is not merged into the item being repeated; the same
                // item stays on top and can be repeated again.
                item.Commit();
                item.Repeat();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the title of the last item on the undo stack.
        /// </summary>
        /// <value>The title of the last item on the undo stack.</value>
        public string LastUndoTitle
        {
            get
            {
                IUndoItem item = this._undoStack.Peek();
                return item == null ? Messages.UndoManager_NothingToUndo : item.Title;
            }
        }

        /// <summary>
        /// Gets the title of the last item on the redo stack.
        /// </summary>
        /// <value>The title of the last item on the redo stack.</value>
        public string LastRedoTitle
        {
            get
            {
                IUndoItem item = this._redoStack.Peek();
                return item == null ? Messages.UndoManager_NothingToRedo : item.Title;
            }
        }

        /// <summary>
        /// Gets the title of the repeatable operation.
        /// </summary>
        /// <value>The title of the repeatable operation.</value>
        public string RepeatTitle
        {
            get
            {
                IUndoItem item = this._undoStack.Peek();
                return item == null || !item.CanRepeat ? Messages.UndoManager_NothingToRepeat : item.Title;
            }
        }

        /// <summary>
        /// Puts a new undo item on the undo stack. This clears the redo stack.
        /// </summary>
        /// <param name="item">The item to be pushed onto the undo stack.</param>
        public void Push(IUndoItem item)
        {
            // Committing the previous top closes it before a newer item is placed above it.
            IUndoItem lastItem = this._undoStack.Peek();
            if (lastItem != null)
                lastItem.Commit();
            this._undoStack.Push(item);
            // A new action invalidates the redo history.
            this._redoStack.Clear();
        }

        /// <summary>
        /// Clears the undo and the redo stack.
        /// </summary>
        public void Clear()
        {
            this._undoStack.Clear();
            this._redoStack.Clear();
        }
    }

    /// <summary>
    /// Represents an undo or redo stack.
    /// </summary>
    public class UndoStack : IEnumerable<IUndoItem>
    {
        /// <summary>
        /// Stored but not used by any member shown here.
        /// </summary>
        UndoManager _manager;
        List<IUndoItem> _list;
        /// <summary>
        /// Logical limit used by Push; kept separately from the List capacity, which can grow.
        /// </summary>
        int _capacity;

        internal UndoStack(UndoManager manager, int capacity)
        {
            this._manager = manager;
            this._capacity = capacity;
            // Index 0 is the top of the stack; the oldest item is at the end.
            this._list = new List<IUndoItem>(capacity);
        }

        /// <summary>
        /// Gets the number of elements contained in the stack.
        /// </summary>
        /// <value>The number of elements contained in the stack.</value>
        public int Count
        {
            get { return this._list.Count; }
        }

        /// <summary>
        /// Gets or sets the capacity of the stack.
        /// </summary>
        /// <value>The capacity of the stack.</value>
        internal int Capacity
        {
            get { return this._list.Capacity; }
            set
            {
                // Example: with 25 items and a new value of 20, items 20 to 24 (the five oldest)
                // are removed. A negative value makes RemoveRange or List.Capacity throw.
                this._capacity = value;
                if (this._list.Count > this._capacity)
                    this._list.RemoveRange(this._capacity, this._list.Count - this._capacity);
                this._list.Capacity = value;
            }
        }

        internal void Push(IUndoItem item)
        {
            // When full, the oldest item at the end is dropped before inserting; with capacity 0
            // nothing is stored.
            if (this._capacity <= 0)
                return;
            if (this._list.Count + 1 > this._capacity)
                this._list.RemoveAt(this._list.Count - 1);
            // Insert at index 0 shifts all items, which costs O(n) per push; this is acceptable
            // for small capacities.
            this._list.Insert(0, item);
        }

        internal IUndoItem Peek()
        {
            // Returns null instead of throwing on an empty stack; callers use null as the empty
            // signal.
            return this._list.Count <= 0 ? null : this._list[0];
        }

        internal IUndoItem Pop()
        {
            IUndoItem item = this.Peek();
            if (item != null)
                this._list.RemoveAt(0);
            return item;
        }

        internal void Clear()
        {
            this._list.Clear();
        }

        /// <summary>
        /// Enumerates from the most recent item to the oldest.
        /// </summary>
        public IEnumerator<IUndoItem> GetEnumerator()
        {
            return this._list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._list.GetEnumerator();
        }
    }
}
