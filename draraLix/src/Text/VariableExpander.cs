using System;
using System.Collections.Generic;

using draraLix.Collections.ObjectModel;
using System.Collections.Specialized;

namespace draraLix.Text
{
	/// <summary>
	/// Substitutes tokens within a string representing environment variables.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class provides the ability to use variable names as replacement candidates, expanding on the variable name itself.  Callback methods can be implemented
	/// for each variable replace operation using the <see cref="ExpandVariable"/> event.
	/// </para>
	/// </remarks>
	public class VariableExpander : BaseVariableExpander
	{
		/// <summary>
		/// Cached result of ExpandCore; null means it must be recomputed.
		/// </summary>
		private string _expanded;
		private ObservableDictionary<string, string> _variables;

		/// <summary>
		/// Gets or sets the source string to expand when <see cref="Expand"/> is called.
		/// </summary>
		/// <remarks>
		/// When this property is set, the <see cref="OnSourceStringChanged"/> virtual method is called.
		/// </remarks>
		public new string SourceString
		{
			get
			{
				return base.SourceString;
			}
			set
			{
				// The base value is set before the cache is cleared and OnSourceStringChanged
				// runs, so an override reading ExpandedString sees the new string.
				base.SourceString = value;
				_expanded = null;

				OnSourceStringChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets the string represented by the <see cref="SourceString"/> property after the call to <see cref="Expand"/>.
		/// </summary>
		/// <remarks>
		/// This string is calculated lazily when referenced.
		/// </remarks>
		public string ExpandedString
		{
			get
			{
				// The expansion is computed on the first read after any invalidation. Adding or
				// removing ExpandVariable handlers does not clear the cache, so call Expand to
				// pick up their changes.
				if(_expanded == null) _expanded = ExpandCore();
				return _expanded;
			}
		}

		/// <summary>
		/// Gets access to the variables contained within this <see cref="VariableExpander"/> object.
		/// </summary>
		public IDictionary<string, string> Variables
		{
			get
			{
				// This returns the observable dictionary itself, so edits made through this
				// interface reach Variables_Changed and clear the cache.
				return _variables;
			}
		}

		/// <summary>
		/// Defines the method that is called when a variable is going to be expanded.
		/// </summary>
        public event draraLix.Text.ExpandVariableEventHandler ExpandVariable;
		
		/// <summary>
		/// Constructs a new <see cref="VariableExpander">VariableExpander</see> object.
		/// </summary>
		/// <param name="s">The source string to have variables expanded within.</param>
		/// <param name="chars">The variable delimiters to use.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <c>s</c> is <c>null</c>.</exception>
		public VariableExpander(string s, IEnumerable<VariableChars> chars)
			:base(s, chars)
		{
			_variables = new ObservableDictionary<string, string>();
			_variables.CollectionChanged += new NotifyCollectionChangedEventHandler(Variables_Changed);
		}

		/// <summary>
		/// Constructs a new <see cref="VariableExpander">BaseVariableExpander</see> object with the default "${...}" variable delimiters.
		/// </summary>
		/// <param name="s">The source string to have variables expanded within.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <c>s</c> is <c>null</c>.</exception>
		public VariableExpander(string s)
			:base(s)
		{
			_variables = new ObservableDictionary<string, string>();
			_variables.CollectionChanged += new NotifyCollectionChangedEventHandler(Variables_Changed);
		}


		/// <summary>
		/// Constructs a new <see cref="VariableExpander">BaseVariableExpander</see> object with the specified delimiters
		/// characters, and an empty source string.
		/// </summary>
		/// <param name="chars">The collection of delimiters to use.</param>
		/// <exception cref="System.ArgumentNullException">Thrown when <c>chars</c> is <c>null</c>.</exception>
		public VariableExpander(IEnumerable<VariableChars> chars)
			:base(chars)
		{
			_variables = new ObservableDictionary<string, string>();
			_variables.CollectionChanged += new NotifyCollectionChangedEventHandler(Variables_Changed);
		}

		/// <summary>
		/// Constructs a new <see cref="VariableExpander">BaseVariableExpander</see> with default delimiters ("${...}") and an empty source string.
		/// </summary>
		public VariableExpander()
		{
			// This implicitly chains to the base parameterless constructor. All four constructors
			// hook Variables_Changed so the cache tracks every dictionary edit.
			_variables = new ObservableDictionary<string, string>();
			_variables.CollectionChanged += new NotifyCollectionChangedEventHandler(Variables_Changed);
		}

		/// <summary>
		/// Expands the variables within the <see cref="SourceString"/> property.
		/// </summary>
		/// <returns>The string with all possible values replaced that could be resolved.</returns>
		public string Expand()
		{
			// This always recomputes and refreshes the cache, unlike ExpandedString.
			_expanded = ExpandCore();
			return _expanded;
		}

		/// <summary>
		/// Provides a virtual point for handling variable resolution.
		/// </summary>
		/// <param name="chars">The variable delimiters used to substitute a variable name.</param>
		/// <param name="name">The name of the variable to replace.</param>
		/// <returns>
		/// The value of the name property contained within the <see cref="Variables"/> property
		/// or the <see cref="ExpandVariableEventArgs.Value"/> property returned by the callback method associated with the
		/// <see cref="ExpandVariable"/> event, whichever callback is handled by the <see cref="OnExpandVariable"/> virtual method.
		/// </returns>
		protected override string ExpandVariableCore(VariableChars chars, string name)
		{
			// The dictionary value is applied first, which marks the args handled. Handlers then
			// run and may replace the value or set Handled back to false.
			ExpandVariableEventArgs args = new ExpandVariableEventArgs(chars, name, false);
			string value;
			if(_variables.TryGetValue(name, out value))
				args.Value = value;

			OnExpandVariable(args);

			// Unresolved variables come back as null.
			if(!args.Handled) return null;
			
			return args.Value;
		}
		
		/// <summary>
		/// Raises the <see cref="ExpandVariable"/> event.
		/// </summary>
		/// <param name="e">An <see cref="ExpandVariableEventArgs"/> object which represents the data
		/// sent with the <see cref="ExpandVariable"/> event.</param>
		protected virtual void OnExpandVariable(ExpandVariableEventArgs e)
		{
			// Raising the event with no subscribers would throw, hence the check.
			if(ExpandVariable != null)
                ExpandVariable(this, e);
		}

		void Variables_Changed(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any add, remove or replace in Variables invalidates the cached expansion.
			_expanded = null;
		}

		/// <summary>
		/// Provides a protected point to handle the event when <see cref="SourceString">SourceString</see> property is changed.
		/// </summary>
		/// <param name="e">The arguements associated with the <see cref="SourceString"/> changed event.</param>
		/// <remarks>
		/// This method is invoked after the <see cref="SourceString"/> property has been changed, allowing
		/// for custom handling detailing what should happen when the string is changed.
		/// </remarks>
		protected virtual void OnSourceStringChanged(System.EventArgs e)
		{

		}
    }
}
