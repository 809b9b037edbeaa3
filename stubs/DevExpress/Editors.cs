// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// Forms, editors (each a Control hosting the nearest WinForms control), repository items (editor settings,
// also used to make the editors of bar edit items), the message box and the data-bound error provider.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public enum ImageLocation { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class XtraForm : Form { }

    public class XtraUserControl : UserControl { }

    public static class XtraMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }

    /// <summary>
    /// An editor: a Control around one WinForms control. Properties holds its settings, EditValue its value
    /// (bindable: EditValueChanged is raised on every change). Focus and GotFocus go through to the inner control.
    /// </summary>
    public abstract class BaseEdit : Control
    {
        private readonly RepositoryItem _properties;
        private Control _inner;

        protected BaseEdit(RepositoryItem properties)
        {
            _properties = properties;
            _properties.PropertiesChanged += (s, e) => OnPropertiesChanged();
            SetStyle(ControlStyles.Selectable, false);
        }

        public event EventHandler EditValueChanged;

        public RepositoryItem Properties { get { return _properties; } }

        public abstract object EditValue { get; set; }

        internal Control Inner { get { return _inner; } }

        protected void Host(Control inner)
        {
            _inner = inner;
            inner.Dock = DockStyle.Fill;
            inner.GotFocus += (s, e) => base.OnGotFocus(e);
            inner.LostFocus += (s, e) => base.OnLostFocus(e);
            Controls.Add(inner);
            OnPropertiesChanged();
        }

        public new bool Focus()
        {
            return _inner != null ? _inner.Focus() : base.Focus();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (_inner != null && !_inner.Focused) _inner.Focus();
            else base.OnGotFocus(e);
        }

        protected void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertiesChanged() { }
    }

    /// <summary>A text box editor.</summary>
    public class TextEdit : BaseEdit
    {
        private readonly TextBox _box = new TextBox();

        public TextEdit() : this(new RepositoryItemTextEdit()) { }

        internal TextEdit(RepositoryItemTextEdit properties) : base(properties)
        {
            _box.TextChanged += (s, e) =>
            {
                OnTextChanged(e);
                OnEditValueChanged();
            };
            Host(_box);
            Height = _box.PreferredHeight;
        }

        public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }

        public override string Text
        {
            get { return _box.Text; }
            set { _box.Text = value; }
        }

        public override object EditValue
        {
            get { return _box.Text; }
            set { _box.Text = Convert.ToString(value, CultureInfo.CurrentCulture); }
        }

        public int SelectionStart { get { return _box.SelectionStart; } set { _box.SelectionStart = value; } }
        public int SelectionLength { get { return _box.SelectionLength; } set { _box.SelectionLength = value; } }

        public void SelectAll() { _box.SelectAll(); }
        public void Cut() { _box.Cut(); }
        public void Copy() { _box.Copy(); }
        public void Paste() { _box.Paste(); }

        protected override void OnPropertiesChanged()
        {
            _box.PasswordChar = Properties.PasswordChar;
            _box.ReadOnly = Properties.ReadOnly;
        }
    }

    /// <summary>A lookup editor; callers only test for the type, so it edits text.</summary>
    public class LookUpEdit : TextEdit { }

    /// <summary>A grid lookup editor; callers only test for the type, so it edits text.</summary>
    public class GridLookUpEdit : TextEdit { }

    /// <summary>A check box editor; Text is Properties.Caption.</summary>
    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _box = new CheckBox { AutoSize = false };
        private bool _settingValue;

        public CheckEdit() : this(new RepositoryItemCheckEdit()) { }

        internal CheckEdit(RepositoryItemCheckEdit properties) : base(properties)
        {
            _box.CheckedChanged += (s, e) =>
            {
                OnEditValueChanged();
                // The repository's CheckedChanged tells of the user's changes only.
                if (!_settingValue) Properties.RaiseCheckedChanged(this);
            };
            Host(_box);
            Height = 19;
        }

        public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }

        public bool Checked
        {
            get { return _box.Checked; }
            set
            {
                _settingValue = true;
                try { _box.Checked = value; }
                finally { _settingValue = false; }
            }
        }

        public override string Text
        {
            get { return Properties.Caption; }
            set { Properties.Caption = value; }
        }

        public override object EditValue
        {
            get { return Checked; }
            set { Checked = value is bool && (bool)value; }
        }

        protected override void OnPropertiesChanged()
        {
            _box.Text = Properties.Caption;
            _box.AutoCheck = !Properties.ReadOnly;
            if (Properties.UseParentBackground) _box.BackColor = Color.Transparent;
        }
    }

    /// <summary>A marquee progress bar (activity without a percentage).</summary>
    public class MarqueeProgressBarControl : BaseEdit
    {
        public MarqueeProgressBarControl() : this(new RepositoryItemMarqueeProgressBar()) { }

        internal MarqueeProgressBarControl(RepositoryItemMarqueeProgressBar properties) : base(properties)
        {
            Host(new ProgressBar { Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30 });
        }

        public new RepositoryItemMarqueeProgressBar Properties { get { return (RepositoryItemMarqueeProgressBar)base.Properties; } }

        public override object EditValue { get; set; }
    }

    /// <summary>A label whose Appearance sets colours, font, image and horizontal alignment.</summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode;

        public LabelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => ApplyAppearance();
            AutoSize = true;
        }

        public AppearanceObject Appearance { get; private set; }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return _autoSizeMode; }
            set { _autoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None; }
        }

        private void ApplyAppearance()
        {
            if (Appearance.Options.UseForeColor) ForeColor = Appearance.ForeColor;
            if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor;
            if (Appearance.Font != null) Font = Appearance.Font;
            Image = Appearance.Image;
            TextAlign = AppearanceObject.ToContentAlignment(Appearance.TextOptions.HAlignment);
        }
    }

    /// <summary>
    /// A panel that paints its Appearance (colour or gradient, border) in DrawPanelElements and calls OnLoaded
    /// once, after initialization, when its window is first created.
    /// </summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;
        private int _initCount;
        private bool _loaded;

        public PanelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => Invalidate();
            LookAndFeel = new UserLookAndFeel(this);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public AppearanceObject Appearance { get; private set; }
        public UserLookAndFeel LookAndFeel { get; private set; }

        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; Invalidate(); }
        }

        public bool IsLoading { get { return _initCount > 0; } }

        protected virtual bool ShouldSerializeAppearance()
        {
            return !Appearance.IsEqual(new AppearanceObject());
        }

        protected virtual bool ShouldSerializeLookAndFeel()
        {
            return !LookAndFeel.UseDefaultLookAndFeel;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawPanelElements(new GraphicsCache(e), new GroupObjectInfoArgs(ClientRectangle));
        }

        /// <summary>Paints the background (Appearance colours) and, unless NoBorder, the border.</summary>
        protected virtual void DrawPanelElements(GraphicsCache cache, GroupObjectInfoArgs info)
        {
            Appearance.FillBackground(cache.Graphics, info.Bounds, BackColor);
            if (_borderStyle == BorderStyles.NoBorder) return;
            Color border = Appearance.Options.UseBorderColor && !Appearance.BorderColor.IsEmpty ? Appearance.BorderColor : SystemColors.ControlDark;
            using (var pen = new Pen(border))
                cache.Graphics.DrawRectangle(pen, info.Bounds.X, info.Bounds.Y, info.Bounds.Width - 1, info.Bounds.Height - 1);
        }

        protected virtual void OnLoaded() { }

        private void RaiseLoaded()
        {
            if (_loaded || IsLoading || !IsHandleCreated) return;
            _loaded = true;
            OnLoaded();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RaiseLoaded();
        }

        void ISupportInitialize.BeginInit()
        {
            _initCount++;
        }

        void ISupportInitialize.EndInit()
        {
            if (_initCount > 0) _initCount--;
            RaiseLoaded();
        }
    }

    /// <summary>A button with an image placement and a tooltip.</summary>
    public class SimpleButton : Button
    {
        private ImageLocation _imageLocation;
        private string _toolTip;
        private ToolTip _toolTipComponent;

        public ImageLocation ImageLocation
        {
            get { return _imageLocation; }
            set
            {
                _imageLocation = value;
                string name = value == ImageLocation.Default ? "MiddleLeft" : value.ToString();
                ImageAlign = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), name);
                TextImageRelation = name.StartsWith("Top") ? TextImageRelation.ImageAboveText
                    : name.StartsWith("Bottom") ? TextImageRelation.TextAboveImage : TextImageRelation.ImageBeforeText;
            }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                if (_toolTipComponent == null) _toolTipComponent = new ToolTip();
                _toolTipComponent.SetToolTip(this, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _toolTipComponent?.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }

    public enum AutoCompleteType { Default, None, Strong, Optimistic }

    /// <summary>Input mask settings; this stand-in keeps them without masking the input.</summary>
    public class MaskProperties
    {
        public AutoCompleteType AutoComplete { get; set; }
        public bool BeepOnError { get; set; }
        public string EditMask { get; set; } = string.Empty;
        public bool IgnoreMaskBlank { get; set; } = true;
        public MaskType MaskType { get; set; }
        public char PlaceHolder { get; set; } = '_';
        public bool SaveLiteral { get; set; } = true;
        public bool ShowPlaceHolders { get; set; } = true;
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors.Mask;

    /// <summary>Editor settings; also makes the editor a BarEditItem shows, kept in step with its EditValue.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool _readOnly;

        internal event EventHandler PropertiesChanged;

        public string AccessibleDescription { get; set; }
        public string AccessibleName { get; set; }
        public bool AutoHeight { get; set; } = true;

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; OnPropertiesChanged(); }
        }

        protected void OnPropertiesChanged()
        {
            PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The control a bar edit item shows: it displays the item's EditValue and writes user edits back.</summary>
        internal virtual Control CreateInplaceEditor(BarEditItem owner)
        {
            var label = new Label { AutoSize = true, Text = Convert.ToString(owner.EditValue, CultureInfo.CurrentCulture) };
            Bind(owner, label, () => label.Text = Convert.ToString(owner.EditValue, CultureInfo.CurrentCulture));
            return label;
        }

        /// <summary>Runs push whenever the owner's EditValue changes, until the editor is disposed.</summary>
        internal static void Bind(BarEditItem owner, Control editor, Action push)
        {
            EventHandler handler = (s, e) => push();
            owner.EditValuePushed += handler;
            editor.Disposed += (s, e) => owner.EditValuePushed -= handler;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private char _passwordChar;

        public RepositoryItemTextEdit()
        {
            Mask = new MaskProperties();
            DisplayFormat = new FormatInfo();
            EditFormat = new FormatInfo();
        }

        public MaskProperties Mask { get; private set; }
        public FormatInfo DisplayFormat { get; private set; }
        public FormatInfo EditFormat { get; private set; }
        public string NullValuePrompt { get; set; }
        public bool NullValuePromptShowForEmptyValue { get; set; }

        public char PasswordChar
        {
            get { return _passwordChar; }
            set { _passwordChar = value; OnPropertiesChanged(); }
        }

        internal override Control CreateInplaceEditor(BarEditItem owner)
        {
            var box = new TextBox { Text = Convert.ToString(owner.EditValue, CultureInfo.CurrentCulture), PasswordChar = PasswordChar, ReadOnly = ReadOnly };
            bool pushing = false;
            Bind(owner, box, () =>
            {
                pushing = true;
                box.Text = Convert.ToString(owner.EditValue, CultureInfo.CurrentCulture);
                pushing = false;
            });
            box.TextChanged += (s, e) => { if (!pushing) owner.EditValue = box.Text; };
            return box;
        }
    }

    /// <summary>Spin editor settings; its bar editor is a NumericUpDown whose edits set a decimal EditValue.</summary>
    public class RepositoryItemSpinEdit : RepositoryItemTextEdit
    {
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Increment { get; set; } = 1m;
        public bool IsFloatValue { get; set; } = true;

        internal override Control CreateInplaceEditor(BarEditItem owner)
        {
            var spin = new NumericUpDown { Increment = Increment, ReadOnly = ReadOnly };
            bool noLimits = MinValue == 0m && MaxValue == 0m;
            spin.Minimum = noLimits ? decimal.MinValue : MinValue;
            spin.Maximum = noLimits ? decimal.MaxValue : MaxValue;
            if (IsFloatValue)
            {
                Match digits = Regex.Match(EditFormat.FormatString ?? string.Empty, @"^[NnFf](\d+)$");
                spin.DecimalPlaces = digits.Success ? int.Parse(digits.Groups[1].Value, CultureInfo.InvariantCulture) : 2;
            }
            bool pushing = false;
            Action push = () =>
            {
                if (owner.EditValue == null) return;
                pushing = true;
                spin.Value = Math.Max(spin.Minimum, Math.Min(spin.Maximum, Convert.ToDecimal(owner.EditValue, CultureInfo.InvariantCulture)));
                pushing = false;
            };
            push();
            Bind(owner, spin, push);
            spin.ValueChanged += (s, e) => { if (!pushing) owner.EditValue = spin.Value; };
            return spin;
        }
    }

    /// <summary>Check box settings; CheckedChanged tells of the user's changes, the sender being the CheckEdit.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption;

        public event EventHandler CheckedChanged;

        public bool AutoWidth { get; set; }
        public bool UseParentBackground { get; set; }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; OnPropertiesChanged(); }
        }

        internal void RaiseCheckedChanged(CheckEdit editor)
        {
            CheckedChanged?.Invoke(editor, EventArgs.Empty);
        }

        internal override Control CreateInplaceEditor(BarEditItem owner)
        {
            var check = new CheckEdit(this);
            Action push = () => check.Checked = owner.EditValue is bool && (bool)owner.EditValue;
            push();
            Bind(owner, check, push);
            check.EditValueChanged += (s, e) => owner.EditValue = check.Checked;
            return check;
        }
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        internal override Control CreateInplaceEditor(BarEditItem owner)
        {
            return new ProgressBar { Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30 };
        }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical }

    /// <summary>
    /// Shows the IDataErrorInfo errors of DataSource (with DataMember) next to the controls bound to it in
    /// ContainerControl, through a WinForms ErrorProvider. Each change of a control's error goes through SetErrorInfo.
    /// </summary>
    public class DXErrorProvider : Component
    {
        private readonly ErrorProvider _provider = new ErrorProvider();
        private readonly Dictionary<Control, string> _errors = new Dictionary<Control, string>();
        private object _dataSource;
        private string _dataMember = string.Empty;
        private ContainerControl _containerControl;
        private BindingManagerBase _bindingManager;

        public DXErrorProvider() { }

        public DXErrorProvider(IContainer container)
        {
            container?.Add(this);
        }

        public DXErrorProvider(ContainerControl parentControl)
        {
            ContainerControl = parentControl;
        }

        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; Rebind(); }
        }

        public string DataMember
        {
            get { return _dataMember; }
            set { _dataMember = value ?? string.Empty; Rebind(); }
        }

        public ContainerControl ContainerControl
        {
            get { return _containerControl; }
            set
            {
                _containerControl = value;
                _provider.ContainerControl = value;
                Rebind();
            }
        }

        /// <summary>Whether a bound control currently has an error (the errors are read again first).</summary>
        public bool HasErrors
        {
            get
            {
                UpdateErrors();
                return _errors.Values.Any(text => !string.IsNullOrEmpty(text));
            }
        }

        protected virtual void SetErrorInfo(Control control, string errorText, ErrorType errorType)
        {
            _errors[control] = errorText;
            _provider.SetError(control, errorText ?? string.Empty);
        }

        private void Rebind()
        {
            if (_bindingManager != null)
            {
                _bindingManager.CurrentItemChanged -= BindingManager_Changed;
                _bindingManager.BindingComplete -= BindingManager_BindingComplete;
                _bindingManager.Bindings.CollectionChanged -= BindingManager_Changed;
                _bindingManager = null;
            }
            foreach (Control control in _errors.Keys.ToArray())
                if (!string.IsNullOrEmpty(_errors[control])) SetErrorInfo(control, string.Empty, ErrorType.None);
            if (_containerControl == null || _dataSource == null) return;
            _bindingManager = _containerControl.BindingContext[_dataSource, _dataMember];
            _bindingManager.CurrentItemChanged += BindingManager_Changed;
            _bindingManager.BindingComplete += BindingManager_BindingComplete;
            _bindingManager.Bindings.CollectionChanged += BindingManager_Changed;
            UpdateErrors();
        }

        private void BindingManager_Changed(object sender, EventArgs e)
        {
            UpdateErrors();
        }

        private void BindingManager_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
            UpdateErrors();
        }

        private void UpdateErrors()
        {
            if (_bindingManager == null) return;
            var info = (_bindingManager.Count > 0 && _bindingManager.Position >= 0 ? _bindingManager.Current : null) as IDataErrorInfo;
            // A control bound to several properties (e.g. its value and Enabled) shows the first error among them.
            var texts = new Dictionary<Control, string>();
            foreach (Binding binding in _bindingManager.Bindings)
            {
                if (binding.Control == null) continue;
                string text = info == null ? string.Empty : info[binding.BindingMemberInfo.BindingField] ?? string.Empty;
                string known;
                if (!texts.TryGetValue(binding.Control, out known) || known.Length == 0) texts[binding.Control] = text;
            }
            foreach (KeyValuePair<Control, string> pair in texts)
            {
                string old;
                if (_errors.TryGetValue(pair.Key, out old) && old == pair.Value) continue;
                if (old == null && pair.Value.Length == 0) { _errors[pair.Key] = pair.Value; continue; }
                SetErrorInfo(pair.Key, pair.Value, pair.Value.Length == 0 ? ErrorType.None : ErrorType.Critical);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _provider.Dispose();
            base.Dispose(disposing);
        }
    }
}
