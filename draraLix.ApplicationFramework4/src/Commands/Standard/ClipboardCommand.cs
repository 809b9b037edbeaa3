namespace draraLix.ApplicationFramework4.Commands.Standard
{
    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> clipboard commands.
    /// </summary>
    public abstract class ClipboardCommand : TargetedEmbeddedCommand
    {
        /// <summary>
        /// Gets the name of the ribbon tab.
        /// </summary>
        /// <value>
        /// The name of the ribbon tab.
        /// </value>
        public override Face.UIName RibbonTabName
        {
            get { return Face.StandardRibbonTabUIName.Home; }
        }

        /// <summary>
        /// Gets the name of the ribbon group.
        /// </summary>
        /// <value>
        /// The name of the ribbon group.
        /// </value>
        public override Face.UIName RibbonGroupName
        {
            get { return Face.StandardRibbonGroupUIName.Clipboard; }
        }

        /// <summary>
        /// Updates the command.
        /// </summary>
        /// <returns>
        /// True, if the changed was changed. False, if the changed was not changed.
        /// </returns>
        public override bool Update()
        {
            // The base Update sets enabled from the target's UpdateCommand; below, a
            // clipboard-aware target overrides that result.
            bool wasEnabled = this.Enabled;
            bool result = base.Update();

            if (this.IsRoutingSubstituted)
            {
                this.SetEnabled(base.Enabled);
                return result;
            }

            // Target is resolved again here, which runs the lookup chain a second time on this
            // path.
            ISupportsClipboardOperations clipboard = this.Target as ISupportsClipboardOperations;

            if (clipboard != null)
            {
                // For clipboard targets, enabled state comes from CanCut, CanCopy or CanPaste
                // instead of UpdateCommand.
                bool enabled = this.CanDoClipboardOperation(clipboard);
                this.SetEnabled(enabled);
                return enabled != wasEnabled;
            }
            else
                return base.Update() || result;
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            // Clipboard targets are called directly, skipping the enabled check done in the base
            // ExecuteDefault.
            ISupportsClipboardOperations clipboard = this.Target as ISupportsClipboardOperations;

            if (clipboard != null)
                this.DoClipboardOperation(clipboard);
            else
                base.ExecuteDefault();
        }

        /// <summary>
        /// Determines whether "can do clipboard operation" to the specified clipboard.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        /// <returns>
        /// true, if "can do clipboard operation" to the specified clipboard; otherwise, false.
        /// </returns>
        protected abstract bool CanDoClipboardOperation(ISupportsClipboardOperations clipboard);

        /// <summary>
        /// Does the clipboard operation.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        protected abstract void DoClipboardOperation(ISupportsClipboardOperations clipboard);
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> clipboard cut commands.
    /// </summary>
    public class ClipboardCutCommand : ClipboardCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Cut"; }
        }

        /// <summary>
        /// Determines whether "can do clipboard operation" to the specified clipboard.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        /// <returns>
        /// true, if "can do clipboard operation" to the specified clipboard; otherwise, false.
        /// </returns>
        protected override bool CanDoClipboardOperation(ISupportsClipboardOperations clipboard)
        {
            // CanCut gates ClipboardCut, and the same pairing holds for copy and paste below.
            return clipboard.CanCut;
        }

        /// <summary>
        /// Does the clipboard operation.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        protected override void DoClipboardOperation(ISupportsClipboardOperations clipboard)
        {
            clipboard.ClipboardCut();
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> clipboard copy commands.
    /// </summary>
    public class ClipboardCopyCommand : ClipboardCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Copy"; }
        }

        /// <summary>
        /// Determines whether "can do clipboard operation" to the specified clipboard.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        /// <returns>
        /// true, if "can do clipboard operation" to the specified clipboard; otherwise, false.
        /// </returns>
        protected override bool CanDoClipboardOperation(ISupportsClipboardOperations clipboard)
        {
            return clipboard.CanCopy;
        }

        /// <summary>
        /// Does the clipboard operation.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        protected override void DoClipboardOperation(ISupportsClipboardOperations clipboard)
        {
            clipboard.ClipboardCopy();
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> clipboard paste commands.
    /// </summary>
    public class ClipboardPasteCommand : ClipboardCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Paste"; }
        }

        /// <summary>
        /// Determines whether "can do clipboard operation" to the specified clipboard.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        /// <returns>
        /// true, if "can do clipboard operation" to the specified clipboard; otherwise, false.
        /// </returns>
        protected override bool CanDoClipboardOperation(ISupportsClipboardOperations clipboard)
        {
            return clipboard.CanPaste;
        }

        /// <summary>
        /// Does the clipboard operation.
        /// </summary>
        /// <param name="clipboard">The clipboard.</param>
        protected override void DoClipboardOperation(ISupportsClipboardOperations clipboard)
        {
            clipboard.ClipboardPaste();
        }
    }
}
