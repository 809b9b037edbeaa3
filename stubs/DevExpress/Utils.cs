// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// Appearance, images, tooltips, text painting and look-and-feel settings: only what the Project Manager and the face call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum WordWrap { Default, Wrap, NoWrap }

    public enum FormatType { None, Numeric, DateTime, Custom }

    /// <summary>Format type and format string of an editor value.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;

        public void Assign(FormatInfo info)
        {
            FormatType = info.FormatType;
            FormatString = info.FormatString;
        }

        internal string Format(object value)
        {
            if (value == null) return string.Empty;
            var formattable = value as IFormattable;
            return (formattable != null && !string.IsNullOrEmpty(FormatString))
                ? formattable.ToString(FormatString, null) : value.ToString();
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        private HorzAlignment _hAlignment;
        private WordWrap _wordWrap;
        internal event EventHandler Changed;

        public HorzAlignment HAlignment
        {
            get { return _hAlignment; }
            set { _hAlignment = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public WordWrap WordWrap
        {
            get { return _wordWrap; }
            set { _wordWrap = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }

    /// <summary>Colours, font, images and text options of a control part. Controls listen to Changed and repaint.</summary>
    public class AppearanceObject
    {
        private Color _backColor = Color.Empty, _backColor2 = Color.Empty, _borderColor = Color.Empty, _foreColor = Color.Empty;
        private Font _font;
        private LinearGradientMode _gradientMode = LinearGradientMode.Horizontal;
        private Image _image, _disabledImage, _hoverImage, _pressedImage;

        public AppearanceObject()
        {
            Options = new AppearanceOptions();
            TextOptions = new TextOptions();
            TextOptions.Changed += (s, e) => OnChanged();
        }

        internal event EventHandler Changed;

        public AppearanceOptions Options { get; private set; }
        public TextOptions TextOptions { get; private set; }

        public Color BackColor { get { return _backColor; } set { _backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor2 { get { return _backColor2; } set { _backColor2 = value; OnChanged(); } }
        public Color BorderColor { get { return _borderColor; } set { _borderColor = value; Options.UseBorderColor = !value.IsEmpty; OnChanged(); } }
        public Color ForeColor { get { return _foreColor; } set { _foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
        public Font Font { get { return _font; } set { _font = value; Options.UseFont = value != null; OnChanged(); } }
        public LinearGradientMode GradientMode { get { return _gradientMode; } set { _gradientMode = value; OnChanged(); } }
        public Image Image { get { return _image; } set { _image = value; OnChanged(); } }
        public Image DisabledImage { get { return _disabledImage; } set { _disabledImage = value; OnChanged(); } }
        public Image HoverImage { get { return _hoverImage; } set { _hoverImage = value; OnChanged(); } }
        public Image PressedImage { get { return _pressedImage; } set { _pressedImage = value; OnChanged(); } }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Assign(AppearanceObject source)
        {
            _backColor = source._backColor; _backColor2 = source._backColor2; _borderColor = source._borderColor;
            _foreColor = source._foreColor; _font = source._font; _gradientMode = source._gradientMode;
            _image = source._image; _disabledImage = source._disabledImage; _hoverImage = source._hoverImage;
            _pressedImage = source._pressedImage;
            Options.UseBackColor = source.Options.UseBackColor;
            Options.UseBorderColor = source.Options.UseBorderColor;
            Options.UseForeColor = source.Options.UseForeColor;
            Options.UseFont = source.Options.UseFont;
            Options.UseTextOptions = source.Options.UseTextOptions;
            TextOptions.HAlignment = source.TextOptions.HAlignment;
            TextOptions.WordWrap = source.TextOptions.WordWrap;
            OnChanged();
        }

        public bool IsEqual(AppearanceObject other)
        {
            return other != null && _backColor == other._backColor && _backColor2 == other._backColor2
                && _borderColor == other._borderColor && _foreColor == other._foreColor && Equals(_font, other._font)
                && _gradientMode == other._gradientMode && _image == other._image
                && Options.UseBackColor == other.Options.UseBackColor && Options.UseBorderColor == other.Options.UseBorderColor
                && Options.UseTextOptions == other.Options.UseTextOptions
                && TextOptions.HAlignment == other.TextOptions.HAlignment && TextOptions.WordWrap == other.TextOptions.WordWrap;
        }

        /// <summary>Fills a rectangle with BackColor, or with a BackColor-BackColor2 gradient.</summary>
        internal void FillBackground(Graphics g, Rectangle bounds, Color fallback)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0) return;
            Color c1 = Options.UseBackColor && !_backColor.IsEmpty ? _backColor : fallback;
            if (!_backColor2.IsEmpty && Options.UseBackColor)
            {
                using (var brush = new LinearGradientBrush(bounds, c1, _backColor2, _gradientMode))
                    g.FillRectangle(brush, bounds);
            }
            else
            {
                using (var brush = new SolidBrush(c1))
                    g.FillRectangle(brush, bounds);
            }
            if (_image != null) g.DrawImage(_image, bounds.Location);
        }

        /// <summary>Draws the text as it is (no markup), wrapped inside the bounds, in Font and ForeColor.</summary>
        public void DrawString(DevExpress.Utils.Drawing.GraphicsCache cache, string s, Rectangle bounds)
        {
            if (string.IsNullOrEmpty(s)) return;
            Font font = _font ?? System.Windows.Forms.Control.DefaultFont;
            Color color = Options.UseForeColor && !_foreColor.IsEmpty ? _foreColor : SystemColors.ControlText;
            using (var brush = new SolidBrush(color))
                cache.Graphics.DrawString(s, font, brush, bounds);
        }

        internal static ContentAlignment ToContentAlignment(HorzAlignment alignment)
        {
            switch (alignment)
            {
                case HorzAlignment.Center: return ContentAlignment.MiddleCenter;
                case HorzAlignment.Far: return ContentAlignment.MiddleRight;
                default: return ContentAlignment.MiddleLeft;
            }
        }
    }

    public class ToolTipItemText
    {
        public string Text { get; set; }
    }

    public class SuperToolTipSetupArgs
    {
        public SuperToolTipSetupArgs()
        {
            Title = new ToolTipItemText();
            Contents = new ToolTipItemText();
        }

        public ToolTipItemText Title { get; private set; }
        public ToolTipItemText Contents { get; private set; }
    }

    /// <summary>A tooltip with a title line and a contents text; shown as a two-line WinForms tooltip.</summary>
    public class SuperToolTip
    {
        internal string TitleText { get; private set; }
        internal string ContentsText { get; private set; }

        public void Setup(SuperToolTipSetupArgs args)
        {
            TitleText = args.Title.Text;
            ContentsText = args.Contents.Text;
        }

        internal bool SameAs(SuperToolTip other)
        {
            return other != null && TitleText == other.TitleText && ContentsText == other.ContentsText;
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(TitleText)) return ContentsText ?? string.Empty;
            return string.IsNullOrEmpty(ContentsText) ? TitleText : TitleText + Environment.NewLine + ContentsText;
        }
    }

    /// <summary>Serialized image list as a designer stores it in a resource file.</summary>
    [Serializable]
    public class ImageCollectionStreamer
    {
        public ImageCollectionStreamer(IEnumerable<Image> images)
        {
            Images = new List<Image>(images);
        }

        public List<Image> Images { get; private set; }
    }

    /// <summary>A keyed list of images (a WinForms-free ImageList) with a Changed event.</summary>
    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection()
        {
            Images = new ImageCollectionImages(this);
        }

        public ImageCollection(IContainer container) : this()
        {
            container?.Add(this);
        }

        public event EventHandler Changed;

        public ImageCollectionImages Images { get; private set; }

        public ImageCollectionStreamer ImageStream
        {
            get { return new ImageCollectionStreamer(Images.List); }
            set
            {
                Images.List.Clear();
                Images.Keys.Clear();
                if (value != null)
                {
                    foreach (Image image in value.Images)
                        Images.Add(image, string.Empty);
                }
                OnChanged();
            }
        }

        /// <summary>Puts an image at the index (or at the end), under the key. The resource type only names where the image came from.</summary>
        public void InsertImage(Image image, string key, Type resourceType, int index)
        {
            if (index < 0 || index > Images.Count) index = Images.Count;
            Images.List.Insert(index, image);
            Images.Keys.Insert(index, key ?? string.Empty);
            OnChanged();
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        public class ImageCollectionImages
        {
            private readonly ImageCollection _owner;
            internal readonly List<Image> List = new List<Image>();
            internal readonly List<string> Keys = new List<string>();

            internal ImageCollectionImages(ImageCollection owner)
            {
                _owner = owner;
            }

            public int Count { get { return List.Count; } }

            public Image this[int index]
            {
                get { return index >= 0 && index < List.Count ? List[index] : null; }
            }

            /// <summary>The image stored under the key, or null.</summary>
            public Image this[string key]
            {
                get
                {
                    int index = Keys.IndexOf(key);
                    return index < 0 ? null : List[index];
                }
            }

            public void Add(Image image, string key)
            {
                List.Add(image);
                Keys.Add(key ?? string.Empty);
                _owner.OnChanged();
            }

            public void SetKeyName(int index, string key)
            {
                Keys[index] = key;
                _owner.OnChanged();
            }
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>The Graphics a control paints with.</summary>
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
        }

        public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { }

        public Graphics Graphics { get; private set; }
    }

    /// <summary>The bounds of a panel being painted.</summary>
    public class GroupObjectInfoArgs
    {
        public GroupObjectInfoArgs(Rectangle bounds)
        {
            Bounds = bounds;
        }

        public Rectangle Bounds { get; set; }
    }
}

namespace DevExpress.Utils.Mdi
{
    using System.Linq;
    using System.Windows.Forms;

    public static class MdiClientSubclasser
    {
        /// <summary>The MDI client area of an MDI container form, or null.</summary>
        public static MdiClient GetMdiClient(Form form)
        {
            return form.Controls.OfType<MdiClient>().FirstOrDefault();
        }
    }
}

namespace DevExpress.Utils.Text
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text.RegularExpressions;
    using DevExpress.Utils.Drawing;

    public interface IStringImageProvider
    {
        Image GetImage(string id);
    }

    /// <summary>
    /// Draws text with a small HTML subset: &lt;b&gt;, &lt;i&gt;, &lt;u&gt; (and their closing tags), &lt;br&gt;
    /// and &lt;image=id&gt; (taken from the image provider). The text wraps inside the bounds.
    /// </summary>
    public class StringPainter
    {
        private static readonly Regex Tokens = new Regex(@"<(/?)(b|i|u|br|image=([^>]*))\s*/?>|\r?\n|[^<\s]+|\s+|<", RegexOptions.IgnoreCase);

        public static StringPainter Default { get; } = new StringPainter();

        public void DrawString(GraphicsCache cache, AppearanceObject appearance, string text, Rectangle bounds,
            object textOptions, IStringImageProvider imageProvider)
        {
            if (string.IsNullOrEmpty(text)) return;
            Graphics g = cache.Graphics;
            Font baseFont = appearance.Font ?? System.Windows.Forms.Control.DefaultFont;
            Color color = appearance.Options.UseForeColor && !appearance.ForeColor.IsEmpty ? appearance.ForeColor : SystemColors.ControlText;
            FontStyle style = FontStyle.Regular;
            float x = bounds.Left, y = bounds.Top, lineHeight = baseFont.GetHeight(g);
            var format = StringFormat.GenericTypographic;
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            using (var brush = new SolidBrush(color))
            {
                foreach (Match m in Tokens.Matches(text))
                {
                    string token = m.Value;
                    if (m.Groups[2].Success)
                    {
                        string tag = m.Groups[2].Value.ToLowerInvariant();
                        bool closing = m.Groups[1].Value == "/";
                        FontStyle bit = tag == "b" ? FontStyle.Bold : tag == "i" ? FontStyle.Italic : tag == "u" ? FontStyle.Underline : FontStyle.Regular;
                        if (bit != FontStyle.Regular)
                        {
                            style = closing ? style & ~bit : style | bit;
                        }
                        else if (tag == "br")
                        {
                            x = bounds.Left; y += lineHeight;
                        }
                        else
                        {
                            Image image = imageProvider?.GetImage(m.Groups[3].Value.Trim());
                            if (image != null)
                            {
                                if (x + image.Width > bounds.Right && x > bounds.Left) { x = bounds.Left; y += lineHeight; }
                                g.DrawImage(image, x, y, image.Width, image.Height);
                                x += image.Width;
                                lineHeight = System.Math.Max(lineHeight, image.Height);
                            }
                        }
                        continue;
                    }
                    if (token == "\n" || token == "\r\n")
                    {
                        x = bounds.Left; y += lineHeight;
                        continue;
                    }
                    using (var font = new Font(baseFont, style))
                    {
                        float width = g.MeasureString(token, font, PointF.Empty, format).Width;
                        if (x + width > bounds.Right && x > bounds.Left)
                        {
                            x = bounds.Left; y += lineHeight;
                            if (string.IsNullOrWhiteSpace(token)) continue;
                        }
                        if (y > bounds.Bottom) return;
                        g.DrawString(token, font, brush, x, y, format);
                        x += width;
                    }
                }
            }
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, WindowsXP, Skin }

    /// <summary>Paint style settings of a control; the default object holds the application's skin name.</summary>
    public class UserLookAndFeel
    {
        public UserLookAndFeel(object ownerControl)
        {
            UseDefaultLookAndFeel = true;
            Style = LookAndFeelStyle.Skin;
        }

        public static UserLookAndFeel Default { get; } = new UserLookAndFeel(null);

        public LookAndFeelStyle Style { get; set; }
        public string SkinName { get; set; }
        public bool UseWindowsXPTheme { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }

        public void SetSkinStyle(string skinName)
        {
            SkinName = skinName;
            Style = LookAndFeelStyle.Skin;
        }

        public void Assign(UserLookAndFeel source)
        {
            Style = source.Style;
            SkinName = source.SkinName;
            UseWindowsXPTheme = source.UseWindowsXPTheme;
            UseDefaultLookAndFeel = source.UseDefaultLookAndFeel;
        }
    }
}

namespace DevExpress.Skins
{
    /// <summary>Skins are not drawn by this stand-in; the setting is kept so that it can be read back.</summary>
    public static class SkinManager
    {
        internal static bool FormSkinsEnabled { get; private set; }

        public static void EnableFormSkins()
        {
            FormSkinsEnabled = true;
        }
    }
}
