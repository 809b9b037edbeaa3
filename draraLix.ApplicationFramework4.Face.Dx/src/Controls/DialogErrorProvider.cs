/*
 * Extends DXErrorProvider so that errors are enforced when a dialog closes, and so that bound
 * editors can be made read-only. The data source set from outside is kept in _realDataSource. The
 * base provider only sees it while EditMode is EditExisting; in every other mode the base
 * DataSource is null ("blocked"). When the form closes with the accept button's DialogResult, a
 * blocked source is handed to the base first, and the close is cancelled if HasErrors is true. In
 * ViewOnly mode each control bound through the binding manager for the source and DataMember is
 * set read-only, and bindings added or removed later are tracked through CollectionChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;

namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    [ToolboxItem(true)]
    public class DialogErrorProvider : DXErrorProvider
    {
        /// <summary>
        /// The value last assigned through DataSource; it differs from base.DataSource while
        /// blocked.
        /// </summary>
        private object _realDataSource;
        private EditMode _editMode;
        /// <summary>
        /// True while base.DataSource is held at null.
        /// </summary>
        private bool _blockDataSource;


        /// <summary>
        /// Does nothing when the state is unchanged, so repeated calls do not reassign
        /// base.DataSource.
        /// </summary>
        private void UpdateDataSourceBlocking(bool block)
        {
            if (_blockDataSource != block)
            {
                if (block)
                {
                    base.DataSource = null;
                }
                else
                {
                    base.DataSource = _realDataSource;
                }
                _blockDataSource = block;
            }
        }

        /// <summary>
        /// Null without a container or data source; otherwise the manager the container's
        /// BindingContext holds for the same source and DataMember pair that the base provider
        /// binds.
        /// </summary>
        private BindingManagerBase BindingManager
        {
            get
            {
                BindingManagerBase bindingManager = null;
                if (base.ContainerControl != null && _realDataSource != null)
                {
                    bindingManager = base.ContainerControl.BindingContext[_realDataSource, base.DataMember];
                }
                return bindingManager;
            }
        }


        public new object DataSource
        {
            get { return _realDataSource; }
            // In ViewOnly the order matters: BindingManager is derived from _realDataSource, so
            // read before the assignment it yields the old source's manager. That manager is
            // unhooked and its controls made writable, the source is swapped, and then the new
            // manager's controls are made read-only and hooked.
            set
            {
                bool viewOnly = _editMode == EditMode.ViewOnly;
                BindingManagerBase bindingManager = viewOnly ? BindingManager : null;
                if (bindingManager != null)
                {
                    bindingManager.Bindings.CollectionChanged -= new
                        CollectionChangeEventHandler(Bindings_CollectionChanged);
                }
                if (viewOnly)
                {
                    SetReadOnly(false);
                }
                _realDataSource = value;
                // While blocked the new source is only stored; it reaches the base when unblocking
                // or when the form closes with the accept result.
                if (!_blockDataSource)
                {
                    base.DataSource = value;
                }
                if (viewOnly)
                {
                    SetReadOnly(true);
                    bindingManager = BindingManager;
                    if (bindingManager != null)
                    {
                        bindingManager.Bindings.CollectionChanged += new
                            CollectionChangeEventHandler(Bindings_CollectionChanged);
                    }
                }
            }
        }

        [DefaultValue(typeof(EditMode), "EditExisting")]
        public EditMode EditMode
        {
            get
            {
                return _editMode;
            }
            // The manager is read once, before the mode changes, and reused for both unhooking and
            // hooking; it depends only on the data source and DataMember, not on the mode. Leaving
            // ViewOnly first undoes read-only on the bound controls.
            set
            {
                if (value != _editMode)
                {
                    BindingManagerBase bindingManager = BindingManager;
                    if (_editMode == EditMode.ViewOnly)
                    {
                        if (bindingManager != null)
                        {
                            bindingManager.Bindings.CollectionChanged -= new
                                CollectionChangeEventHandler(Bindings_CollectionChanged);
                        }
                        SetReadOnly(false);
                    }

                    _editMode = value;
                    // Only EditExisting leaves the base provider bound; switching to any other
                    // mode sets base.DataSource to null.
                    UpdateDataSourceBlocking(_editMode != EditMode.EditExisting);

                    if (_editMode == EditMode.ViewOnly)
                    {
                        SetReadOnly(true);
                        if (bindingManager != null)
                        {
                            bindingManager.Bindings.CollectionChanged += new
                                CollectionChangeEventHandler(Bindings_CollectionChanged);
                        }
                    }
                }
            }
        }


        public new ContainerControl ContainerControl
        {
            get { return base.ContainerControl; }
            set
            {
                // Assigning the same reference again does nothing. Otherwise FormClosing moves
                // from the old Form to the new one, so a closing check is attached to exactly one
                // form.
                if (ReferenceEquals(value, this.ContainerControl) == false)
                {
                    Form form = base.ContainerControl as Form;
                    if (form != null)
                    {
                        form.FormClosing -= new FormClosingEventHandler(ParentControl_FormClosing);
                    }

                    base.ContainerControl = value;

                    form = value as Form;
                    if (form != null)
                    {
                        form.FormClosing += new FormClosingEventHandler(ParentControl_FormClosing);
                        SetFormAutoValidate(form);
                    }

                }
            }
        }

        /// <summary>
        /// EnableFocusChangeOnInvalidValue returns true, so the form always gets
        /// EnablePreventFocusChange, which keeps focus on a control whose validation fails.
        /// </summary>
        void SetFormAutoValidate(Form form)
        {
            if (this.EnableFocusChangeOnInvalidValue)
            {
                form.AutoValidate = AutoValidate.EnablePreventFocusChange;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Form form = this.ContainerControl as Form;
                if (form != null)
                {
                    form.FormClosing -= new FormClosingEventHandler(ParentControl_FormClosing);
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Returns false, so EnableOrDisableAcceptButton leaves the accept button's Enabled state
        /// unchanged.
        /// </summary>
        public bool AutoDisableAcceptButton
        {
            get { return false; }
        }

        public bool EnableFocusChangeOnInvalidValue
        {
            get { return true; }
        }

        Control AcceptButton
        {
            get
            {
                Control control = null;
                Form form = this.ContainerControl as Form;
                if (form != null)
                {
                    control = form.AcceptButton as Control;
                }
                return control;
            }
        }

        /// <summary>
        /// When active, the accept button is enabled only while HasErrors is false; SetErrorInfo
        /// calls this after every error change.
        /// </summary>
        void EnableOrDisableAcceptButton()
        {
            if (this.AutoDisableAcceptButton)
            {
                Control control = AcceptButton;
                if (control != null)
                {
                    control.Enabled = !HasErrors;
                }
            }
        }


        public DialogErrorProvider()
        { }

        public DialogErrorProvider(IContainer container)
            : base(container)
        { }


        /// <summary>
        /// The base constructor sets the container through the base member, not through the hiding
        /// ContainerControl property, so the FormClosing hook and AutoValidate setting are repeated
        /// here.
        /// </summary>
        public DialogErrorProvider(ContainerControl parentControl)
            : base(parentControl)
        {
            Form form = parentControl as Form;
            if (form != null)
            {
                form.FormClosing += new FormClosingEventHandler(ParentControl_FormClosing);
                SetFormAutoValidate(form);
            }
        }


        /// <summary>
        /// Only closes whose DialogResult matches the accept button's DialogResult (OK when there
        /// is no accept button) are checked. For example, a Cancel close passes unchecked. For a
        /// matching close, a blocked source outside ViewOnly is handed to the base first so that
        /// HasErrors reflects the real data.
        /// </summary>
        void ParentControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult acceptDialogResult = DialogResult.OK;
            Form form = (Form)sender;
            if (form.AcceptButton != null)
            {
                acceptDialogResult = form.AcceptButton.DialogResult;
            }
            if (form.DialogResult == acceptDialogResult)
            {
                if (_blockDataSource && _editMode != EditMode.ViewOnly)
                {
                    base.DataSource = _realDataSource;
                    _blockDataSource = false;
                }
                e.Cancel = HasErrors;
            }
        }

        protected override void SetErrorInfo(Control control, string errorText, ErrorType errorType)
        {
            base.SetErrorInfo(control, errorText, errorType);
            EnableOrDisableAcceptButton();
        }

        /// <summary>
        /// Applies to the control of each binding on the current manager; does nothing when there
        /// is no manager.
        /// </summary>
        void SetReadOnly(bool readOnly)
        {
            BindingManagerBase manager = BindingManager;
            if (manager != null)
            {
                foreach (Binding binding in manager.Bindings)
                {
                    SetReadOnly(binding.Control, readOnly);
                }
            }
        }

        void SetReadOnly(Control control, bool readOnly)
        {
            bool executeDefault = true;
            // A subscriber can set Handled to replace the default handling. The default changes
            // only DevExpress BaseEdit controls through Properties.ReadOnly; other controls keep
            // their state.
            EventHandler<SetControlReadOnlyEventArgs> handler = SetControlReadOnly;
            if (handler != null)
            {
                var e = new SetControlReadOnlyEventArgs(control);
                e.ReadOnly = readOnly;
                e.Handled = false;
                handler(this, e);
                executeDefault = !e.Handled;
            }
            if (executeDefault)
            {
                BaseEdit edit = control as BaseEdit;
                if (edit != null)
                {
                    edit.Properties.ReadOnly = readOnly;
                }
            }
        }

        public event EventHandler<SetControlReadOnlyEventArgs> SetControlReadOnly;

        /// <summary>
        /// Subscribed only in ViewOnly: an added binding makes its control read-only, and a removed
        /// binding makes it writable again.
        /// </summary>
        void Bindings_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            var binding = (Binding)e.Element;
            if (binding != null && binding.Control != null)
            {
                SetReadOnly(binding.Control, e.Action == CollectionChangeAction.Add);
            }
        }
    }

    /// <summary>
    /// Carries the control and the requested read-only state to SetControlReadOnly subscribers;
    /// Handled starts false, so the default handling runs unless a subscriber sets it.
    /// </summary>
    public class SetControlReadOnlyEventArgs : HandledEventArgs
    {
        public Control Control { get; private set; }


        public bool ReadOnly { get; set; }

        public SetControlReadOnlyEventArgs(Control control)
            : base(false)
        {
            this.Control = control;
        }
    }
}
