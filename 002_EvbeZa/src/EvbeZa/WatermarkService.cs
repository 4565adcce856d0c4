using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvbeZa.Watermarks
{
    /// <summary>
    /// Shows a watermark (a hint such as "DD") over a text box while its text is empty. The
    /// watermark is drawn by an adorner, so the box's own text and template are left alone.
    /// </summary>
    public static class WatermarkService
    {
        private static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
            "Watermark",
            typeof(object),
            typeof(WatermarkService),
            new FrameworkPropertyMetadata(null, OnWatermarkChanged));

        /// <summary>
        /// Sets the watermark shown over the control while its text is empty; null shows none.
        /// </summary>
        public static void DisplayWatermark(Control control, object watermark)
        {
            control.SetValue(WatermarkProperty, watermark);
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = (Control)d;

            // Removed before added, so setting a watermark again keeps one handler of each.
            control.Loaded -= Control_Changed;
            control.Loaded += Control_Changed;
            TextBoxBase textBox = control as TextBoxBase;
            if (textBox != null)
            {
                textBox.TextChanged -= Control_Changed;
                textBox.TextChanged += Control_Changed;
            }

            refresh(control);
        }

        private static void Control_Changed(object sender, RoutedEventArgs e)
        {
            refresh((Control)sender);
        }

        /// <summary>
        /// Removes the watermark adorner of the control and adds a new one when a watermark is set
        /// and the text is empty. Before the control is in a window there is no adorner layer;
        /// its Loaded event then does the work.
        /// </summary>
        private static void refresh(Control control)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(control);
            if (layer == null)
                return;

            Adorner[] adorners = layer.GetAdorners(control);
            if (adorners != null)
            {
                foreach (Adorner adorner in adorners)
                {
                    if (adorner is WatermarkAdorner)
                        layer.Remove(adorner);
                }
            }

            object watermark = control.GetValue(WatermarkProperty);
            if (watermark != null && isEmpty(control))
                layer.Add(new WatermarkAdorner(control, watermark));
        }

        private static bool isEmpty(Control control)
        {
            TextBox textBox = control as TextBox;
            return textBox == null || string.IsNullOrEmpty(textBox.Text);
        }

        /// <summary>
        /// Draws the watermark in grey where the text of the adorned box starts. It takes no
        /// mouse input, so clicks reach the box.
        /// </summary>
        private class WatermarkAdorner : Adorner
        {
            private readonly ContentPresenter _content;

            public WatermarkAdorner(Control adornedElement, object watermark)
                : base(adornedElement)
            {
                IsHitTestVisible = false;
                _content = new ContentPresenter
                {
                    Content = watermark,
                    Opacity = 0.5,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    // The text of a TextBox starts 2 units inside its padding and border.
                    Margin = new Thickness(
                        adornedElement.BorderThickness.Left + adornedElement.Padding.Left + 2,
                        adornedElement.BorderThickness.Top + adornedElement.Padding.Top,
                        adornedElement.BorderThickness.Right + adornedElement.Padding.Right,
                        adornedElement.BorderThickness.Bottom + adornedElement.Padding.Bottom)
                };
                TextElement.SetForeground(_content, Brushes.Gray);
                TextElement.SetFontFamily(_content, adornedElement.FontFamily);
                TextElement.SetFontSize(_content, adornedElement.FontSize);
                AddVisualChild(_content);
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return _content;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                _content.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _content.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
