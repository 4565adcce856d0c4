/*
 * Groups a set of ValueSlider controls in a stack and, while the clip is active, keeps them at one
 * shared value by copying any slider's change to all of them. The sliders live in Children. When
 * the template is applied or Children changes, refreshTemplate moves them into the PART_Content
 * panel and hooks their value changes, the panel's size changes, the grid's mouse leave and the
 * clip button. The button toggles IsClipActive, whose change callback runs ClipOn or ClipOff, and
 * mClipOn gates value copying and highlight removal. While the clip is active, mouse movement
 * paints the sliders with BrandBrush and leaving the grid restores them.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EvbeZa
{
    /// <summary> 가독성이 좋은 설정값을 슬라이더로 조정해주는 컨트롤러 </summary>
    public class SliderClip : ContentControl
    {
        /// <summary> 엘리먼트 배치 방향. 가로, 세로 </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(SliderClip), new PropertyMetadata(Orientation.Vertical));

        /// <summary> 묶기 설정 사용 여부 </summary>
        public static readonly DependencyProperty IsClipActiveProperty =
            DependencyProperty.Register(nameof(IsClipActive), typeof(bool), typeof(SliderClip), new PropertyMetadata(OnIsClipActiveChanged));

        /// <summary> 컨트롤러 아이템들*</summary>
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.Register(nameof(Children), typeof(ObservableCollection<ValueSlider>), typeof(SliderClip), new PropertyMetadata(null));

        /// <summary>
        /// Template parts found by name in OnApplyTemplate; each is null until a template is
        /// applied, and refreshTemplate skips the panel and grid while they are null.
        /// </summary>
        private Grid _part_wholeGrid;
        private StackPanel _part_stackPanel_Content;
        private Button _part_clip_Button;
        private Canvas _part_clip_Canvas;
        private Path _part_geometryPath;

        /// <summary> 내부 값을 변경할 때 번갈아가면서 변경하기 방지을 위한 변수 </summary>
        private bool mClipOn = false;

        static SliderClip()
        {
            // Makes WPF look up the default style keyed by this type, which must supply the
            // template with the PART_ elements read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderClip), new FrameworkPropertyMetadata(typeof(SliderClip)));
        }

        public SliderClip()
        {
            // Each instance gets its own collection, since the property's default is null; the
            // CollectionChanged handler is attached to this collection only.
            Children = new ObservableCollection<ValueSlider>();
            Children.CollectionChanged += Children_CollectionChanged;
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed sliders no longer follow the others. Once the template is applied, the
            // panel is refilled with the sliders now held.
            if (e.OldItems != null)
            {
                foreach (ValueSlider valueSlider in e.OldItems)
                    valueSlider.ValueChangedN -= AllChanged;
            }
            // Before the template is applied there is no panel, so the sliders are placed later by
            // OnApplyTemplate.
            if (_part_stackPanel_Content != null)
                refreshTemplate();
        }

        #region 컨트롤러 속성들
        /// <summary> 가로, 세로. 컨트롤러 배치 방향 </summary>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        /// <summary> 연결해서 조정하는 기능이 사용중인지. 클립이 묶인 상태 </summary>
        public bool IsClipActive
        {
            get
            {
                return (bool)GetValue(IsClipActiveProperty);
            }
            set
            {
                SetValue(IsClipActiveProperty, value);
            }
        }
        #endregion

        /// <summary> 컨트롤러 아이템들* </summary>
        public ObservableCollection<ValueSlider> Children
        {
            get
            {
                return (ObservableCollection<ValueSlider>)GetValue(ChildrenProperty);
            }
            set
            {
                SetValue(ChildrenProperty, value);
            }
        }

        private static void OnIsClipActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderClip sliderClip = (SliderClip)d;

            // NewValue is always a bool here; true runs ClipOn and false runs ClipOff.
            if ((e.NewValue is bool newActive) && newActive)
            {
                sliderClip.ClipOn();
            }
            else if ((e.NewValue is bool offActive) && !offActive)
            {
                sliderClip.ClipOff();
            }
        }

        private void ClipButton_OnOff_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                // Setting the property fires OnIsClipActiveChanged, so a click takes the same path
                // as a binding or a change made in code.
                IsClipActive = !IsClipActive;
            }
        }

        private void ClipOff()
        {
            // Restores the slider brushes before mClipOn is cleared, because AllMouseLeave does
            // nothing once mClipOn is false.
            AllMouseLeave(null, null);
            mClipOn = false;
        }

        private void ClipOn()
        {
            // With no sliders mClipOn stays false, so IsClipActive can be true while AllChanged
            // and AllMouseLeave do nothing until the clip is switched on again.
            if (Children.Count == 0)
            {
                return;
            }

            mClipOn = true;

            // Aligns all sliders to the first one at once: with values 3, 7 and 5, every slider
            // becomes 3.
            AllChanged(Children[0], null);
        }

        /// <summary>
        /// 마우스가 반응하는지를 알기 위한 작업
        /// 
        /// Slider위의 마우스 이벤트는 Thumb이 캡춰하므로 마우스가 지나가는 이벤트가 발생하지 않음
        /// 컨트롤러 위에 커서을 올릴 때 종합적으로만 알기 위한 작업.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            // Checks the property rather than mClipOn, so highlighting follows IsClipActive even
            // when ClipOn returned early.
            if (IsClipActive == false)
                return;

            foreach (ValueSlider valueSlider in Children)
            {
                valueSlider.IsTrackAlwaysVisible = true;

                // SetCurrentValue changes the effective brush without replacing a local value or
                // binding; FindResource throws if BrandBrush cannot be found.
                valueSlider.SetCurrentValue(ValueSlider.ValueBrushProperty, FindResource("BrandBrush"));
                valueSlider.SetCurrentValue(ValueSlider.ThumbBrushProperty, FindResource("BrandBrush"));
                valueSlider.SetCurrentValue(Control.ForegroundProperty, FindResource("BrandBrush"));
            }
        }

        private void AllMouseLeave(object sender, MouseEventArgs e)
        {
            // Restores only when the clip was on, so a mouse leave with the clip off leaves the
            // brushes untouched.
            if (mClipOn == false)
                return;

            foreach (ValueSlider valueSlider in Children)
            {
                valueSlider.IsTrackAlwaysVisible = false;

                // Asks WPF to recompute the three properties that OnPreviewMouseMove highlighted.
                valueSlider.InvalidateProperty(ValueSlider.ValueBrushProperty);
                valueSlider.InvalidateProperty(ValueSlider.ThumbBrushProperty);
                valueSlider.InvalidateProperty(Control.ForegroundProperty);
            }
        }

        /// <summary> 컨트롤러 1개가 변경될 때 나머지도 변경 </summary>
        private void AllChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            // Values are copied only while the clip is on; otherwise each slider keeps its own
            // value.
            if (mClipOn == false)
                return;

            var senderSlider = (ValueSlider)sender;

            foreach (ValueSlider valueSlider in Children)
            {
                // Every slider, the sender included, is assigned the sender's value.
                valueSlider.Value = senderSlider.Value;
            }
        }

        /// <summary> 템플릿 오버라이드 </summary>
        public override void OnApplyTemplate()
        {
            //템플릿 교체 시 연결된 스택 패널의 아이템들 제거
            if (Template != null
                && _part_stackPanel_Content != null)
            {
                // Detaches the sliders from the old panel before the new template is read, since a
                // WPF element can have only one parent and refreshTemplate adds them to the new
                // panel.
                _part_stackPanel_Content.Children.Clear();
            }

            base.OnApplyTemplate();

            // A cast of a null result stays null, so a template without one of these names leaves
            // that field null, while a part of the wrong type throws here.
            _part_wholeGrid = (Grid)Template.FindName("PART_ClipGrid", this);
            _part_stackPanel_Content = (StackPanel)Template.FindName("PART_Content", this);
            _part_clip_Button = (Button)Template.FindName("PART_ClipButton", this);
            _part_clip_Canvas = (Canvas)Template.FindName("PART_Clip", this);
            _part_geometryPath = (Path)Template.FindName("PART_Path", this);

            refreshTemplate();
        }

        private void refreshTemplate()
        {
            if (_part_stackPanel_Content != null)
            {
                // Removing before adding keeps a single handler even though refreshTemplate runs
                // on every template application and Children change; the slider, grid and button
                // events use the same pattern.
                _part_stackPanel_Content.SizeChanged -= StackPanelSize_Changed;
                _part_stackPanel_Content.SizeChanged += StackPanelSize_Changed;

                // The panel is refilled from Children, when the template is applied and whenever
                // Children changes.
                _part_stackPanel_Content.Children.Clear();

                foreach (ValueSlider valueSlider in Children)
                {
                    _part_stackPanel_Content.Children.Add(valueSlider);
                    valueSlider.ValueChangedN -= AllChanged;
                    valueSlider.ValueChangedN += AllChanged;
                }
            }

            if (_part_wholeGrid != null)
            {
                _part_wholeGrid.MouseLeave -= AllMouseLeave;
                _part_wholeGrid.MouseLeave += AllMouseLeave;
            }

            addClickEvent();
        }

        /// <summary> Clip 보여줄 곳 </summary>
        private void StackPanelSize_Changed(object sender, SizeChangedEventArgs e)
        {
            // The bracket is redrawn from the panel's new size, so it follows the stack as sliders
            // are added or resized.
            resizeClip(e.NewSize);
        }

        private void resizeClip(Size size)
        {
            // With no sliders, the previous path is left as it is.
            if (Children.Count > 0)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    // Draws a bracket along the top edge, open downward: for width 200 the points
                    // run from 10,10 up to 10,0, across to 190,0 and down to 190,10.
                    _part_geometryPath.Data = Geometry.Parse(string.Format("M 10,10, 10,0, {0},0 {1},10",
                                                                    size.Width - 10,
                                                                    size.Width - 10));
                }
                else
                {
                    // Draws the bracket along the left edge, open to the right: for height 120 the
                    // points run from 10,10 left to 0,10, down to 0,110 and right to 10,110.
                    _part_geometryPath.Data = Geometry.Parse(string.Format("M 10,10, 0,10, 0,{0} 10,{1}",
                                                                    size.Height - 10,
                                                                    size.Height - 10));
                }
            }
        }

        private void addClickEvent()
        {
            // Runs on every refreshTemplate; removing the handler first stops repeated refreshes
            // from toggling the clip more than once per click.
            _part_clip_Button.Click -= ClipButton_OnOff_Click;
            _part_clip_Button.Click += ClipButton_OnOff_Click;
        }
    }
}
