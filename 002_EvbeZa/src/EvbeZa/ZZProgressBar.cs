/*
 * Extends the WPF ProgressBar with a Progress percentage and a DisplayProgress text such as "25
 * %". It also adds size, text-visibility and text-offset properties that a theme style can bind
 * to. Progress is recomputed from Value, Minimum and Maximum when Value changes, when the control
 * loads, and when Minimum or Maximum change. Each change of Progress then rewrites DisplayProgress
 * through the property callback. Because of that, any value assigned to DisplayProgress from
 * outside is overwritten by the next Progress change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EvbeZa
{
    public class ZZProgressBar : ProgressBar
    {
        public static readonly DependencyProperty OffsetTextBlockProperty;
        public static readonly DependencyProperty ProgressBarSizeProperty;
        public static readonly DependencyProperty ShowTextProperty;
        public static readonly DependencyProperty DisplayProgressProperty;
        public static readonly DependencyProperty ProgressProperty;

        static ZZProgressBar()
        {
            // The default text matches what setDisplayProgress produces for zero, so a bar that
            // has not computed anything yet reads "0 %".
            DisplayProgressProperty = DependencyProperty.Register(name: "DisplayProgress", propertyType: typeof(string), ownerType: typeof(ZZProgressBar),
                typeMetadata: new PropertyMetadata("0 %"));

            // The callback keeps DisplayProgress in step with every Progress change, whether it
            // comes from setProgress or from a direct assignment.
            ProgressProperty = DependencyProperty.Register(name: "Progress", propertyType: typeof(Double), ownerType: typeof(ZZProgressBar),
                typeMetadata: new PropertyMetadata((double)0, new PropertyChangedCallback(onProgressChanged)));

            // Makes WPF look up the default style keyed by ZZProgressBar instead of the plain
            // ProgressBar style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ZZProgressBar),
            new FrameworkPropertyMetadata(typeof(ZZProgressBar)));


           ProgressBarSizeProperty = DependencyProperty
                .Register(
                    name: "ProgressBarSize",
                    propertyType: typeof(ProgressBarSize),
                    ownerType: typeof(ZZProgressBar),
                    typeMetadata: new PropertyMetadata(defaultValue:ProgressBarSize.Default));


           ShowTextProperty = DependencyProperty
                .Register(
                    name:"ShowText",
                    propertyType:typeof(bool),
                    ownerType:typeof(ZZProgressBar),
                    typeMetadata: new PropertyMetadata(defaultValue:true));

            OffsetTextBlockProperty = DependencyProperty.Register("OffsetTextBlock", typeof(double), typeof(ZZProgressBar));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Value changes arrive through ValueChanged, but Minimum and Maximum changes have no
            // such hook here, so they are caught by property name. Example: with Minimum 0 and
            // Value 40, raising Maximum from 100 to 200 recomputes Progress from 40 to 20, shown
            // as "20 %".
            if (e.Property.Name == RangeBase.MaximumProperty.Name || e.Property.Name == RangeBase.MinimumProperty.Name)
            {
                setProgress();
            }
        }


        public string DisplayProgress
        {
            get { return (string)GetValue(DisplayProgressProperty); }
            set
            {
                SetValue(DisplayProgressProperty, value);
            }
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set
            {
                SetValue(ProgressProperty, value);
            }
        }

        private static void onProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZZProgressBar).setDisplayProgress(e.NewValue);
        }

        private void setDisplayProgress(object progress)
        {
            int displayedPercent;

            // Uses Equals on the boxed value because NaN never compares equal with ==, while
            // Double.Equals treats NaN as equal to itself.
            if (Double.NaN.Equals(progress))
            {
                displayedPercent = 0;
            }
            else
            {
                // Flooring means 99.9 shows "99 %", so "100 %" appears only once Value reaches
                // Maximum.
                displayedPercent = Convert.ToInt32(Math.Floor(Convert.ToDouble(progress)));
            }

            this.DisplayProgress = displayedPercent.ToString() + " %";
        }
        

        public bool ShowText
        {
            get { return (bool)GetValue(ShowTextProperty); }
            set
            {
                SetValue(ShowTextProperty, value);
            }
        }

        public double OffsetTextBlock
        {
            get { return (double)GetValue(OffsetTextBlockProperty); }
            set
            {
                SetValue(OffsetTextBlockProperty, value);
            }
        }

        public ProgressBarSize ProgressBarSize
        {
            get { return (ProgressBarSize)GetValue(ProgressBarSizeProperty); }
            set
            {
                SetValue(ProgressBarSizeProperty, value);
            }
        }

        public ZZProgressBar() : base()
        {
            registerEvents();
        }

        private void registerEvents()
        {
            this.ValueChanged += Instance_ValueChanged;
            // Recomputing on Loaded sets Progress even when Value, Minimum and Maximum were never
            // changed from their defaults.
            this.Loaded += Instance_Loaded;

        }

        private void Instance_Loaded(object sender, RoutedEventArgs e)
        {
            setProgress();
        }

        private void Instance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            setProgress();
        }

        private void setProgress()
        {
            // Example: Minimum 0, Maximum 200 and Value 50 give (50 - 0) / 200 * 100 = 25. A zero range
            // with Value at Minimum gives NaN, which is shown as "0 %".
            double range = this.Maximum - this.Minimum;
            double fraction = (this.Value - this.Minimum) / range;
            this.Progress = fraction * 100;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }

    /// <summary>
    /// Height and text size of a ZZProgressBar, as its theme style distinguishes them.
    /// </summary>
    public enum ProgressBarSize
    {
        Default,
        Small,
        Large
    }
}
