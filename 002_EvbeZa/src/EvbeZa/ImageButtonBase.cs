using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvbeZa.ImageButtons;
using ZZApplicationSpecific;

namespace EvbeZa.ImageButtons
{
    /// <summary>
    /// Height class of an image button; Large is the tall button of the message box, with the
    /// larger text sizes of the theme.
    /// </summary>
    public enum ButtonSize
    {
        Normal,
        Large
    }
}

namespace ZZBaseControls
{
    /// <summary>
    /// A button showing an icon, a main text and a description. The icon is looked up by keyword
    /// through ApplicationMethods.MethodsProvider.GetIconFromKeyword (or set directly through Icon),
    /// the texts are keywords translated through MethodsProvider.TranslateText. The texts are shown
    /// in the template parts PART_Text and PART_Description; the normal, mouse-over and pressed
    /// looks come from the theme style.
    /// </summary>
    [TemplatePart(Name = PART_Text, Type = typeof(TextBlock))]
    [TemplatePart(Name = PART_Description, Type = typeof(TextBlock))]
    public class ImageButtonBase : Button
    {
        private const string PART_Text = "PART_Text";
        private const string PART_Description = "PART_Description";

        private TextBlock _textBlock;
        private TextBlock _descriptionBlock;

        public static readonly DependencyProperty KeywordIconProperty =
            DependencyProperty.Register("KeywordIcon", typeof(string), typeof(ImageButtonBase),
                new PropertyMetadata(null, OnKeywordIconChanged));

        public static readonly DependencyProperty KeywordTextProperty =
            DependencyProperty.Register("KeywordText", typeof(string), typeof(ImageButtonBase),
                new PropertyMetadata(null, OnKeywordTextChanged));

        public static readonly DependencyProperty KeywordDescriptionProperty =
            DependencyProperty.Register("KeywordDescription", typeof(string), typeof(ImageButtonBase),
                new PropertyMetadata(null, OnKeywordTextChanged));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(FrameworkElement), typeof(ImageButtonBase),
                new PropertyMetadata(null, OnIconChanged));

        private static readonly DependencyPropertyKey HasIconPropertyKey =
            DependencyProperty.RegisterReadOnly("HasIcon", typeof(bool), typeof(ImageButtonBase),
                new PropertyMetadata(false));

        public static readonly DependencyProperty HasIconProperty = HasIconPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register("ButtonHeight", typeof(ButtonSize), typeof(ImageButtonBase),
                new PropertyMetadata(ButtonSize.Normal));

        static ImageButtonBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButtonBase), new FrameworkPropertyMetadata(typeof(ImageButtonBase)));
        }

        public ImageButtonBase() : base() { }

        /// <summary>
        /// Keyword of the icon; setting it replaces Icon with the icon found for it (null when
        /// nothing is found or the keyword is empty).
        /// </summary>
        public string KeywordIcon
        {
            get { return (string)GetValue(KeywordIconProperty); }
            set { SetValue(KeywordIconProperty, value); }
        }

        /// <summary>
        /// Keyword of the main text, shown translated.
        /// </summary>
        public string KeywordText
        {
            get { return (string)GetValue(KeywordTextProperty); }
            set { SetValue(KeywordTextProperty, value); }
        }

        /// <summary>
        /// Keyword of the description below the main text, shown translated.
        /// </summary>
        public string KeywordDescription
        {
            get { return (string)GetValue(KeywordDescriptionProperty); }
            set { SetValue(KeywordDescriptionProperty, value); }
        }

        public FrameworkElement Icon
        {
            get { return (FrameworkElement)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool HasIcon
        {
            get { return (bool)GetValue(HasIconProperty); }
        }

        public ButtonSize ButtonHeight
        {
            get { return (ButtonSize)GetValue(ButtonHeightProperty); }
            set { SetValue(ButtonHeightProperty, value); }
        }

        private static void OnKeywordIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButtonBase)d).Icon = ApplicationMethods.MethodsProvider.GetIconFromKeyword((string)e.NewValue);
        }

        private static void OnKeywordTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButtonBase)d).UpdateTexts();
        }

        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(HasIconPropertyKey, e.NewValue != null);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBlock = GetTemplateChild(PART_Text) as TextBlock;
            _descriptionBlock = GetTemplateChild(PART_Description) as TextBlock;
            UpdateTexts();
        }

        /// <summary>
        /// Writes the translated keywords into the template's text blocks; an empty text hides its
        /// block.
        /// </summary>
        private void UpdateTexts()
        {
            SetText(_textBlock, KeywordText);
            SetText(_descriptionBlock, KeywordDescription);
        }

        private static void SetText(TextBlock block, string keyword)
        {
            if (block == null)
            {
                return;
            }
            block.Text = string.IsNullOrEmpty(keyword) ? string.Empty : ApplicationMethods.MethodsProvider.TranslateText(keyword);
            block.Visibility = string.IsNullOrEmpty(block.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// A button made in code gets its theme style, and so its template, only when it is
        /// initialized, which happens when it gets a parent. Measured before that (the message box
        /// measures its buttons to choose the buttons per row), it is initialized here first, so it
        /// is measured with its template, as it will look.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (!IsInitialized)
            {
                BeginInit();
                EndInit();
                ApplyTemplate();
            }
            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Tells whether the main text or the description does not fit into the space its text
        /// block got at the last layout: horizontally (wider than the block) or vertically (higher
        /// than the block). Returns true when either is trimmed.
        /// </summary>
        public bool IsTextTrimmed(out bool horizontallyTrimmed, out bool verticallyTrimmed)
        {
            horizontallyTrimmed = false;
            verticallyTrimmed = false;
            ApplyTemplate();

            foreach (TextBlock block in new[] { _textBlock, _descriptionBlock })
            {
                if (block == null || block.Visibility != Visibility.Visible || string.IsNullOrEmpty(block.Text))
                {
                    continue;
                }

                FormattedText formatted = new FormattedText(block.Text, CultureInfo.CurrentUICulture, block.FlowDirection,
                    new Typeface(block.FontFamily, block.FontStyle, block.FontWeight, block.FontStretch),
                    block.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(block).PixelsPerDip);

                if (block.TextWrapping != TextWrapping.NoWrap && block.ActualWidth > 0)
                {
                    formatted.MaxTextWidth = block.ActualWidth;
                }

                horizontallyTrimmed |= formatted.Width > block.ActualWidth + 0.5;
                verticallyTrimmed |= formatted.Height > block.ActualHeight + 0.5;
            }

            return horizontallyTrimmed || verticallyTrimmed;
        }
    }
}
