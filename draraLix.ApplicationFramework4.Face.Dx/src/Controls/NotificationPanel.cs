/*
 * A top-docked DevExpress panel that draws its Text, optionally as HTML with images from an
 * ImageCollection. A link-styled label on the right raises DetailButtonClicked. When the panel is
 * shown or hidden, it moves the other children of its parent container down or up and grows or
 * shrinks the container by its own height, so it behaves like a docked bar. The _childrenShifted
 * flag records whether that shift is applied, so OnLoaded and OnVisibleChanged can both call
 * ShiftChildren without shifting twice. Static default appearance objects are copied into each
 * instance and compared against by the designer serialization checks.
 */
namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;
    using DevExpress.Utils.Text;
    using DevExpress.XtraEditors;

    [ToolboxItem(true)]
    public class NotificationPanel
        : PanelControl
        , IStringImageProvider
    {
        #region Static Memeber
        /// <summary>
        /// Built once and shared by all panels: the constructor copies these values through Assign,
        /// and ShouldSerializeAppearance and ShouldSerializeLookAndFeel compare against them, so
        /// the designer persists only values changed from these defaults.
        /// </summary>
        static NotificationPanel()
        {
            NotificationDefaultAppearance = new AppearanceObject();
            NotificationDefaultAppearance.BackColor = Color.FromArgb(-2371);
            NotificationDefaultAppearance.BackColor2 = Color.FromArgb(-4986);
            NotificationDefaultAppearance.BorderColor = Color.FromArgb(-4938411);
            NotificationDefaultAppearance.GradientMode = LinearGradientMode.Vertical;
            NotificationDefaultAppearance.Options.UseBackColor = true;
            NotificationDefaultAppearance.Options.UseBorderColor = true;
            NotificationDefaultLookAndFeel = new UserLookAndFeel(null);
            // With UseDefaultLookAndFeel off, the Flat style set here is used instead of the
            // application-wide default look and feel.
            NotificationDefaultLookAndFeel.UseDefaultLookAndFeel = false;
            NotificationDefaultLookAndFeel.Style = LookAndFeelStyle.Flat;
        }
        private static readonly AppearanceObject NotificationDefaultAppearance;
        private static readonly UserLookAndFeel NotificationDefaultLookAndFeel;
        #endregion

        private bool _allowHtmlText;
        private ImageCollection _htmlImages;
        private LabelControl _detailButton;
        /// <summary>
        /// True while the parent's other children are moved down by this panel's Height;
        /// ShiftChildren compares it with Visible.
        /// </summary>
        private bool _childrenShifted;


        /// <summary>
        /// Overridden only to attach DefaultValue(Top), which matches what the constructor sets, so
        /// the designer doesn't write out the default dock.
        /// </summary>
        [DefaultValue(DockStyle.Top)]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        /// <summary>
        /// Gets or sets the text associated with this control.
        /// </summary>
        /// <returns>
        /// The text associated with this control.
        /// </returns>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            // Storage stays in the base Text; the override exists to carry the designer
            // attributes.
            get { return base.Text; }
            set { base.Text = value; }
        }



        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        /// <value>The font.</value>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// Gets or sets whether the panel must allow HTML text.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowHtmlText
        {
            get { return _allowHtmlText; }
            set
            {
                // Unchanged values return early, so setting the same value doesn't cause a
                // repaint.
                if (_allowHtmlText == value)
                    return;
                _allowHtmlText = value;
                LayoutChanged();
            }
        }

        /// <summary>
        /// Gets or sets the image collection to be used as a source of image elements.
        /// </summary>
        [DefaultValue(null)]
        public ImageCollection HtmlImages
        {
            get { return _htmlImages; }
            set
            {
                if (_htmlImages == value)
                    return;
                // The old collection is unhooked first, so its later changes no longer repaint
                // this panel and its event no longer holds a delegate to it.
                if (_htmlImages != null)
                    _htmlImages.Changed -= HtmlImages_Changed;
                _htmlImages = value;
                if (_htmlImages != null)
                    _htmlImages.Changed += HtmlImages_Changed;
                LayoutChanged();
            }
        }

        private void HtmlImages_Changed(object sender, EventArgs e)
        {
            // Image changes affect the drawing only when HTML rendering is on, since only then are
            // images looked up through GetImage.
            if (_allowHtmlText)
                LayoutChanged();
        }

        /// <summary>
        /// Gets the <see cref="T:System.Drawing.Rectangle"></see> representing the display area of the control.
        /// </summary>
        /// <returns>
        /// The <see cref="T:System.Drawing.Rectangle"></see> structure representing the display area of the control.
        /// </returns>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Size clientSize = base.ClientSize;
                Padding padding = this.Padding;
                // Client area minus Padding, with width and height clamped at zero; with the
                // default 320x40 size and padding 8 this gives (8, 8, 304, 24).
                return new Rectangle(padding.Left, padding.Top, Math.Max(clientSize.Width - padding.Horizontal, 0),Math.Max(clientSize.Height - padding.Vertical, 0));
            }
        }

        public bool DetailButtonVisible
        {
            // Both properties go straight to the internal label, which the constructor creates, so
            // they work from construction on.
            get { return _detailButton.Visible; }
            set { _detailButton.Visible = value; }
        }

        public string DetailButtonText
        {
            get { return _detailButton.Text; }
            set { _detailButton.Text = value; }
        }


        public event EventHandler DetailButtonClicked;

        #region EventsApi
        protected virtual void OnDetailButtonClicked()
        {
            if (DetailButtonClicked != null)
                DetailButtonClicked(this, EventArgs.Empty);
        }
        #endregion


        /// <summary>
        /// Dock is set before the appearance is copied; the label's position is set only in the
        /// SizeChanged handler, which keeps it at the right edge.
        /// </summary>
        public NotificationPanel()
        {
            Dock = DockStyle.Top;
            Appearance.Assign(NotificationDefaultAppearance);
            LookAndFeel.Assign(NotificationDefaultLookAndFeel);

            _allowHtmlText = true;
            _detailButton = new LabelControl();
            _detailButton.Text = Resources.Messages.NotificationPanel_DetailLinkText;
            _detailButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _detailButton.Cursor = Cursors.Hand;
            // A new Font is created here and on each hover or leave, switching between Regular and
            // Underline so the label looks like a hyperlink.
            _detailButton.Appearance.Font = new Font("Segoe UI", 8f, FontStyle.Regular);
            _detailButton.Appearance.ForeColor = Color.DarkBlue;
            _detailButton.MouseHover += new EventHandler(HyperLinkButton_MouseHover); 
            _detailButton.MouseLeave += new EventHandler(HyperLinkButton_MouseLeave);
            _detailButton.Click += new EventHandler(HyperLinkButton_Click);
            this.Controls.Add(_detailButton);
            this.SizeChanged += NotificationPanel_SizeChanged;
        }

        void NotificationPanel_SizeChanged(object sender, EventArgs e)
        {
            // These are the label's top-left coordinates. The Y value uses integer division before
            // it becomes a double: Height 40 and label height 13 give 27 / 2 = 13. X keeps a 10
            // pixel right margin: width 320 and label width 60 give 250.
            double detailButtonCenterY = (this.Height - _detailButton.Height) / 2;
            double detailButtonCenterX = this.Width - _detailButton.Width - 10;
            _detailButton.Location = new Point((int)detailButtonCenterX, (int)detailButtonCenterY);
        }

        #region HyperLinkAffectsBehavior
        void HyperLinkButton_MouseHover(object sender, EventArgs e)
        {
            _detailButton.Appearance.Font = new Font("Segoe UI", 8f, FontStyle.Underline);
        }

        void HyperLinkButton_MouseLeave(object sender, EventArgs e)
        {
            _detailButton.Appearance.Font = new Font("Segoe UI", 8f, FontStyle.Regular);
        }

        private void HyperLinkButton_Click(object sender, EventArgs e)
        {
            OnDetailButtonClicked();
        }
        #endregion

        /// <summary>
        /// Determines whether the <see cref="P:DevExpress.XtraEditors.PanelControl.Appearance"/> property should be persisted.
        /// </summary>
        /// <returns>true if the Appearance property value differs from the default; otherwise, false.</returns>
        protected override bool ShouldSerializeAppearance()
        {
            // The appearance is persisted only when it differs from the shared default set up in
            // the static constructor.
            return !this.Appearance.IsEqual(NotificationDefaultAppearance);
        }

        /// <summary>
        /// Determines whether the <see cref="P:DevExpress.XtraEditors.XtraScrollableControl.LookAndFeel"/> property should be persisted.
        /// </summary>
        /// <returns>true if the LookAndFeel property value differs from the default; otherwise, false.</returns>
        protected override bool ShouldSerializeLookAndFeel()
        {
            // The look and feel is compared one property at a time against the default; any
            // difference in style, skin name, XP theme or default flag makes it persist.
            return this.LookAndFeel.Style != NotificationDefaultLookAndFeel.Style
                   || this.LookAndFeel.SkinName != NotificationDefaultLookAndFeel.SkinName
                   || this.LookAndFeel.UseWindowsXPTheme != NotificationDefaultLookAndFeel.UseWindowsXPTheme
                   || this.LookAndFeel.UseDefaultLookAndFeel != NotificationDefaultLookAndFeel.UseDefaultLookAndFeel;
        }

        /// <summary>
        /// Draws the panel elements and the panel text.
        /// </summary>
        /// <param name="cache">A Cache to draw graphics.</param>
        /// <param name="info">A Drawing parameters.</param>
        protected override void DrawPanelElements(GraphicsCache cache, GroupObjectInfoArgs info)
        {
            // The base draws background and border first. The text then goes into
            // DisplayRectangle, so Padding insets it. On the HTML path this panel is passed as the
            // IStringImageProvider, so image references in the markup are resolved through
            // GetImage.
            base.DrawPanelElements(cache, info);
            if (_allowHtmlText)
                StringPainter.Default.DrawString(cache, Appearance, Text, DisplayRectangle, null, this);
            else
                Appearance.DrawString(cache, Text, DisplayRectangle);
        }

        private void LayoutChanged()
        {
            // Before the handle exists nothing has been painted, so there is nothing to
            // invalidate; the first paint uses the current values anyway.
            if (!IsHandleCreated)
                return;
            Invalidate();
        }

        protected override Size DefaultSize { get { return new Size(320, 40); } }

        protected override Padding DefaultPadding { get { return new Padding(8); } }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Skipped in the designer and while loading; OnLoaded calls ShiftChildren once loading
            // ends, so the initial visibility is still applied exactly once.
            if (DesignMode || IsLoading)
                return;
            ShiftChildren();
        }

        /// <summary>
        /// Moves all children up or down, and expands/contracts the container respectively.
        /// Makes the panel behave as if it would Dock Top entirely.
        /// </summary>
        private void ShiftChildren()
        {
            // Only a parent that is a ContainerControl is adjusted; with any other parent the flag
            // still changes but nothing moves.
            ContainerControl container = Parent as ContainerControl;
            // When the flag already matches Visible, the shift is in place, so repeated calls do
            // nothing.
            if (Visible == _childrenShifted)
                return;
            _childrenShifted = Visible;
            // For example, showing a panel of Height 40 moves the siblings down by 40 and grows
            // the container by 40; hiding it subtracts 40 again.
            int shift = Visible ? Height : -Height;
            if (container != null)
            {
                foreach (Control child in container.Controls)
                    if (!ReferenceEquals(child, this))
                        if ((child.Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) != AnchorStyles.Bottom)
                        {
                            Point location = child.Location;
                            location.Y += shift;
                            child.Location = location;
                        }
                Size size = container.ClientSize;
                size.Height += shift;
                container.ClientSize = size;
            }
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Applies the initial visibility once loading is done, since OnVisibleChanged ignores
            // changes made while loading.
            ShiftChildren();
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            // Padding changes move DisplayRectangle, so the text must be redrawn.
            LayoutChanged();
        }

        /// <summary>
        /// Obtains an image from string.
        /// </summary>
        /// <param name="id">An image identifier.</param>
        /// <returns>Obtained image.</returns>
        public Image GetImage(string id)
        {
            // Returns null when no collection is set; otherwise looks the image up by its key in
            // the collection.
            return _htmlImages == null ? null : _htmlImages.Images[id];
        }
    }
}
