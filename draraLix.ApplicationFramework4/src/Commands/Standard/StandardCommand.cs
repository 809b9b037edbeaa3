using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Text;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> graphical commands.
    /// </summary>
    public abstract class StandardCommand : IRibbonCommand, ICommandSubstitution
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StandardCommand" /> class.
        /// </summary>
        public StandardCommand()
        {
            // Commands start disabled until some handler exists, so a command nobody can carry out
            // never shows as available.
            this.DisableIfNoHandler = true;
        }

        /// <summary>
        /// Gets the <see cref="IAppFramework" /> implementations that owns the command.
        /// </summary>
        public virtual IAppFramework AppFramework { get; set; }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public virtual string Name
        {
            // The type name is the fallback name; two command classes with the same simple name in
            // different namespaces would clash, so concrete commands override this.
            get { return this.GetType().Name; }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <returns>
        /// True, if the command was executed. False, if the command was cancled and not executed.
        /// </returns>
        public virtual bool Execute()
        {
            // With routing substituted the whole execution goes to the substitute, including its
            // own enabled check and events; this command's handlers are never raised.
            if ((this._substituteAttributes & SubstituteCommandAttributes.Routing) != 0)
                return this._substituteCommand.Execute();

            // Update runs first so the enabled state is current at the moment of execution, not as
            // of the last idle refresh.
            this.Update();
            // A disabled command returns false, which callers read the same as a cancelled one.
            if (!this.Enabled)
                return false;

            // OnExecuted sets Handled to true as soon as anyone subscribes, so a subscriber must
            // clear it to let ExecuteDefault also run.
            HandledEventArgs args = new HandledEventArgs();
            this.OnExecuted(args);
            if (!args.Handled)
                this.ExecuteDefault();

            // True means only that the command was enabled and dispatched; it says nothing of
            // whether ExecuteDefault did any work.
            return true;
        }

        /// <summary>
        /// Updates the command.
        /// </summary>
        /// <returns>
        /// True, if the changed was changed. False, if the changed was not changed.
        /// </returns>
        public virtual bool Update()
        {
            if ((this._substituteAttributes & SubstituteCommandAttributes.Routing) != 0)
                return this._substituteCommand.Update();

            // The Handled flag is not read afterwards; Update always reports no change on this
            // path.
            HandledEventArgs args = new HandledEventArgs();
            this.OnUpdated(args);

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// True, if the command is enabled. False, if the command is disabled.
        /// </value>
        public virtual bool Enabled
        {
            get
            {
                if ((this._substituteAttributes & SubstituteCommandAttributes.Routing) != 0)
                    return this._substituteCommand.Enabled;

                // With DisableIfNoHandler false the command is enabled even when nothing would run
                // on execution.
                return !this.DisableIfNoHandler || this.HasHandler;
            }
        }

        /// <summary>
        /// Event raised when the command is executed.
        /// </summary>
        public event HandledEventHandler Executed;

        /// <summary>
        /// Event raised when the command is updated.
        /// </summary>
        public event HandledEventHandler Updated;

        /// <summary>
        /// Event raised user interfaces should be changed, because a command or a command property was changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Gets an image that satify the requirements for a large icon of a command.
        /// </summary>
        /// <value>
        /// The image to use as large icon.
        /// </value>
        public virtual Image LargeIcon
        {
            get
            {
                // Each visual property is substituted on its own flag; if the substitute is not an
                // IVisualCommand the command's own resources are used instead.
                if ((this._substituteAttributes & SubstituteCommandAttributes.Icons) != 0)
                {
                    IVisualCommand visualCommand = this._substituteCommand as IVisualCommand;
                    if (visualCommand != null)
                        return visualCommand.LargeIcon;
                }

                // The size width becomes part of the resource name, for example key
                // "EditUndoCommand" and width 32 give "EditUndoCommand32".
                return this.GetIcon(new Size(32, 32));
            }
        }

        /// <summary>
        /// Gets an image that satify the requirements for a small icon of a command.
        /// </summary>
        /// <value>
        /// The image to use as small icon.
        /// </value>
        public virtual Image SmallIcon
        {
            get
            {
                if ((this._substituteAttributes & SubstituteCommandAttributes.Icons) != 0)
                {
                    IVisualCommand visualCommand = this._substituteCommand as IVisualCommand;
                    if (visualCommand != null)
                        return visualCommand.SmallIcon;
                }

                // 16 is looked up the same way, as ResourceKey followed by "16".
                return this.GetIcon(new Size(16, 16));
            }
        }

        /// <summary>
        /// Gets the title of a command.
        /// </summary>
        /// <value>
        /// The text of the title.
        /// </value>
        /// <remarks>
        /// The title of a command shoul be as much context independend. The title should be readable and not use a '.' in the title.
        /// </remarks>
        public virtual string Title
        {
            get
            {
                if ((this._substituteAttributes & SubstituteCommandAttributes.Title) != 0)
                {
                    IVisualCommand visualCommand = this._substituteCommand as IVisualCommand;
                    if (visualCommand != null)
                        return visualCommand.Title;
                }

                // String keys are ResourceKey, an underscore and the property name, for example
                // "EditUndoCommand_Title"; null comes back when the entry or the whole resource
                // set is missing.
                return this.GetString("Title");
            }
        }

        /// <summary>
        /// Gets the detailed description of a command.
        /// </summary>
        /// <value>
        /// The text of the description.
        /// </value>
        /// <remarks>
        /// The description of a command should explain the command in detail.
        /// </remarks>
        public virtual string Description
        {
            get
            {
                if ((this._substituteAttributes & SubstituteCommandAttributes.Description) != 0)
                {
                    IVisualCommand visualCommand = this._substituteCommand as IVisualCommand;
                    if (visualCommand != null)
                        return visualCommand.Description;
                }

                return this.GetString("Description");
            }
        }

        /// <summary>
        /// Gets the text of the ToolTip of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="Title" /> will be used instead.
        /// </remarks>
        public virtual string ToolTip
        {
            get
            {
                if ((this._substituteAttributes & SubstituteCommandAttributes.ToolTip) != 0)
                {
                    IVisualCommand visualCommand = this._substituteCommand as IVisualCommand;
                    if (visualCommand != null)
                        return visualCommand.ToolTip;
                }

                return this.GetString("ToolTip");
            }
        }

        /// <summary>
        /// Gets the text for the ToolTip title of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip title.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="Title" /> will be used instead.
        /// </remarks>
        public virtual string ToolTipTitle
        {
            get
            {
                if ((this._substituteAttributes & SubstituteCommandAttributes.ToolTipTitle) != 0)
                {
                    IVisualCommand visualCommand = this._substituteCommand as IVisualCommand;
                    if (visualCommand != null)
                        return visualCommand.ToolTipTitle;
                }

                return this.GetString("ToolTipTitle");
            }
        }

        /// <summary>
        /// Gets a value indicating wheter the command visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        public virtual bool Visible
        {
            get { return true; }
        }

        private string _shortcutText;

        /// <summary>
        /// Gets the name of the shortcut.
        /// </summary>
        /// <value>
        /// The name of the shortcut.
        /// </value>
        public virtual string ShortcutText
        {
            // An explicitly set text wins; assigning null switches back to the resource text.
            get { return this._shortcutText
                    ?? this.GetString("ShortcutText"); }
            set { this._shortcutText = value; }
        }

        /// <summary>
        /// Gets the name of the ribbon tab.
        /// </summary>
        /// <value>
        /// The name of the ribbon tab.
        /// </value>
        public virtual Face.UIName RibbonTabName
        {
            get { return Face.UIName.Empty; }
        }

        /// <summary>
        /// Gets the name of the ribbon group.
        /// </summary>
        /// <value>
        /// The name of the ribbon group.
        /// </value>
        public virtual Face.UIName RibbonGroupName
        {
            get { return Face.UIName.Empty; }
        }

        /// <summary>
        /// Gets the <see cref="ResourceManager" /> of images.
        /// </summary>
        protected virtual ResourceManager ImageResources
        {
            // Null here makes GetIcon throw a NullReferenceException, which its catch does not
            // cover, so subclasses that show icons must override this.
            get { return null; }
        }

        /// <summary>
        /// Gets the <see cref="ResourceManager" /> of strings.
        /// </summary>
        protected virtual ResourceManager StringResources
        {
            // As with ImageResources, a null manager is not caught by GetString, so subclasses
            // that show text must override this.
            get { return null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether no events are subscribed to the <see cref="Executed" /> event.
        /// </summary>
        /// <value>
        ///   <c>true</c> if no events are subscribed to the <see cref="Executed" /> event; otherwise, <c>false</c>.
        /// </value>
        public bool DisableIfNoHandler { get; set; }

        /// <summary>
        /// Gets a value indicating whether events are subscribed to the <see cref="Executed" /> or if
        /// the command implementation overrides <see cref="HasDefaultHandler" /> and returns <c>true</c>.
        /// </summary>
        /// <value>
        ///   <c>true</c> if events are subscribed to the <see cref="Executed" /> event; otherwise, <c>false</c>.
        /// </value>
        public virtual bool HasHandler
        {
            get
            {
                // The delegate is copied to a local first so a concurrent unsubscribe cannot null
                // it between the check and the call.
                HandledEventHandler executedDelegat = this.Executed;
                return this.HasDefaultHandler ||
                    (executedDelegat != null && executedDelegat.GetInvocationList().Length > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the command class contains an implementation for the
        /// <see cref="ExecuteDefault" /> method. The <see cref="Executed" /> event will be raised either way.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the command class contains an implementation for the
        /// <see cref="ExecuteDefault" /> method; otherwise, <c>false</c>.
        /// </value>
        public virtual bool HasDefaultHandler
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the resource key used to locate the icons and string resources.
        /// </summary>
        /// <value>
        /// The resource key.
        /// </value>
        protected virtual string ResourceKey
        {
            // This defaults to the type name, not Name, so resource lookups keep working when Name
            // is overridden with a dotted command name.
            get { return this.GetType().Name; }
        }

        /// <summary>
        /// Gets the icon by using the specified width and height.
        /// </summary>
        /// <param name="size">The width and height of the icon.</param>
        /// <returns>
        /// The image icon. or null if the icon was not found.
        /// </returns>
        protected virtual Image GetIcon(Size size)
        {
            // Only a missing resource set is swallowed; a resource of another type makes the cast
            // throw InvalidCastException.
            try
            {
                return (Image)this.ImageResources.GetObject(
                    String.Format("{0}{1}", this.ResourceKey, size.Width));
            }
            catch (MissingManifestResourceException)
            {
            }

            return null;
        }

        /// <summary>
        /// Gets the resource string by using the specified key.
        /// </summary>
        /// <param name="key">The key of the resource string.</param>
        /// <returns>
        /// The resource string of null if the resource was not found.
        /// </returns>
        protected virtual string GetString(string key)
        {
            try
            {
                // A key absent from an existing resource set returns null without throwing.
                return this.StringResources.GetString(String.Format("{0}_{1}", this.ResourceKey, key));
            }
            catch (MissingManifestResourceException)
            {
            }

            return null;
        }

        /// <summary>
        /// Calls all event handlers that are subscrint to the <see cref="Executed" /> event.
        /// </summary>
        /// <param name="args">The <see cref="HandledEventArgs" /> instance containing the event data.</param>
        protected virtual void OnExecuted(HandledEventArgs args)
        {
            if (this.Executed != null)
            {
                // Handled is set before the call so subscribers see it already true and can clear
                // it to ask for the default action.
                args.Handled = true;
                this.Executed(this, args);
            }
            else
                args.Handled = false;
        }

        /// <summary>
        /// Calls all event handlers that are subscrint to the <see cref="Changed" /> event.
        /// </summary>
        protected virtual void OnChanged()
        {
            // Changed tells user interfaces to requery titles, icons and state.
            if (this.Changed != null)
                this.Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Calls all event handlers that are subscrint to the <see cref="Updated" /> event.
        /// </summary>
        /// <param name="args">The <see cref="HandledEventArgs" /> instance containing the event data.</param>
        protected virtual void OnUpdated(HandledEventArgs args)
        {
            if (this.Updated != null)
            {
                // Same rule as OnExecuted: any subscriber counts as handling unless it clears the
                // flag.
                args.Handled = true;
                this.Updated(this, args);
            }
            else
                args.Handled = false;
        }

        /// <summary>
        /// The default method that is executed if no <see cref="Executed" /> event is subscribed.
        /// </summary>
        public virtual void ExecuteDefault()
        {
        }

        /// <summary>
        /// Gets the substituted command.
        /// </summary>
        public ICommand SubstituteCommand
        {
            get { return this._substituteCommand; }
            set
            {
                // Setting a substitute always resets to routing only; to substitute visual parts,
                // set SubstituteAttributes after this.
                this._substituteCommand = value;
                if (this._substituteCommand == null)
                    this.SubstituteAttributes = SubstituteCommandAttributes.None;
                else
                    this.SubstituteAttributes = SubstituteCommandAttributes.Routing;
            }
        }

        /// <summary>
        /// Gets the substituted attributes.
        /// </summary>
        /// <value>
        /// The substituted attributes.
        /// </value>
        public SubstituteCommandAttributes SubstituteAttributes
        {
            get { return this._substituteAttributes; }
            set
            {
                // Attributes other than None need a substitute, otherwise the getters would
                // dereference a null command.
                if (this._substituteCommand == null && value != SubstituteCommandAttributes.None)
                    throw new ArgumentOutOfRangeException();

                // Changed is raised only on a real change, so setting the same value twice does
                // not refresh the UI.
                if (this._substituteAttributes != value)
                {
                    this._substituteAttributes = value;
                    this.OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the routing is substituted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the routing substituted; otherwise, <c>false</c>.
        /// </value>
        protected bool IsRoutingSubstituted
        {
            get { return (this._substituteAttributes & SubstituteCommandAttributes.Routing) != 0; }
        }

        private ICommand _substituteCommand;

        private SubstituteCommandAttributes _substituteAttributes;
    }
}
