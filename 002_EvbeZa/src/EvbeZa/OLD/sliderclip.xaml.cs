using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvbeZa.OLD {
    /// <summary>
    /// Interaction logic for SliderClip.xaml
    /// </summary>
    public partial class SliderClip : UserControl {



        /// <summary>
        /// Local mirror of the open state that the click handler flips. It starts false, so the
        /// constructor gives Clip_Open the current value false even though the property's
        /// registered default is true; markup, a binding or a style still replace it.
        /// </summary>
        bool clipOpen = new bool();

       
        public bool Clip_Open
        {
            get { return (bool)GetValue(Clip_OpenProperty); }
            // The change callback shows the right canvas and updates clipOpen, also when a
            // binding, a style or SetValue changes the property without this wrapper.
            set {SetValue(Clip_OpenProperty,value);
            }
        }


        void SetVisibleClip()
        {
            // Hidden keeps the inactive canvas in the layout, so both states take the same space
            // and switching does not resize the control.
            if (Clip_Open)
            {
                ClipOpen.Visibility = Visibility.Visible;
                ClipClosed.Visibility = Visibility.Hidden;
            }
            else 
            {
                ClipOpen.Visibility = Visibility.Hidden;
                ClipClosed.Visibility = Visibility.Visible;
            }

        }
        public static readonly DependencyProperty Clip_OpenProperty =
       DependencyProperty.Register("Clip_Open", typeof(bool), typeof(SliderClip), new PropertyMetadata(true, Clip_OpenChanged));

        private static void Clip_OpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderClip clip = (SliderClip)d;
            clip.clipOpen = (bool)e.NewValue;
            clip.SetVisibleClip();
        }


        /// <summary>
        /// Static, so every SliderClip shares one geometry, and each Loaded rebuilds the same
        /// object. The setter of clipPath discards the value it receives.
        /// </summary>
        public static PathGeometry ClipPahtGeometry = new PathGeometry();

        public PathGeometry clipPath
        {
            get { return ClipPahtGeometry; }
            set
            {
            }


        }

        public SliderClip()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because SetVisibleClip reaches the ClipOpen and
            // ClipClosed canvases.
            ClipSetState(clipOpen);
            // The brushes are looked up by key up the tree and in the application's resources,
            // which merge the library's MainResources.
            ClipActivate(false);
            
        }
        private void SliderClip_Loaded(object sender, RoutedEventArgs e)
        {
            BuildClip();
        }
        private static SolidColorBrush defaultbrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
       
        public static readonly DependencyProperty ClipColorProperty =
       DependencyProperty.Register("ClipColor", typeof(SolidColorBrush), typeof(SliderClip), new PropertyMetadata(defaultbrush));
        public SolidColorBrush ClipColor
        {
            get
            {
                return (SolidColorBrush)GetValue(ClipColorProperty);
            }
            set
            {
                SetValue(ClipColorProperty, value);
            }
        }

        /// <summary>
        /// Draws an open bracket 10 wide and 30 high. It runs from (10,0) to (0,0), down to (0,30),
        /// then across to (10,30), and the figure is left unclosed so the right side stays open.
        /// </summary>
        void BuildClip()
        {
            double xpos = 0;
            double ypos = 0;
            double hspan = 10;
            double vspan = 30;

            System.Windows.Point p1 = new System.Windows.Point(xpos + hspan, ypos);
            System.Windows.Point p2 = new System.Windows.Point(xpos , ypos);
            System.Windows.Point p3 = new System.Windows.Point(xpos , ypos + vspan);
            System.Windows.Point p4 = new System.Windows.Point(xpos + hspan, ypos + vspan);

            LineSegment linesegment1 = new LineSegment();
            linesegment1.Point = p2;

            LineSegment linesegment2 = new LineSegment();
            linesegment2.Point = p3;

            LineSegment linesegment3 = new LineSegment();
            linesegment3.Point = p4;

            // Assemble the Figures.
            PathFigureCollection myPathFigureCollection = new PathFigureCollection();

            PathFigure pFigure = new PathFigure();
            pFigure.StartPoint = p1;
            pFigure.Segments.Add(linesegment1);
            pFigure.Segments.Add(linesegment2);
            pFigure.Segments.Add(linesegment3);
            myPathFigureCollection.Add(pFigure);

            // Set the PathGeometry.Figures property to the  
            // PathFigureCollection.
            ClipPahtGeometry.Figures = myPathFigureCollection;
        }

        private void ClipSetState(bool open) 
        {
            clipOpen = open;
            // SetCurrentValue keeps the value source, so a style setter or a binding is neither
            // outranked nor removed.
            SetCurrentValue(Clip_OpenProperty, open);
        
        }

        private void ClipActivate(bool active)
        {
            if (active)
            {
                ClipColor = (SolidColorBrush)this.TryFindResource("ValueSliderForegroundActive");
            }
            else
            {
                ClipColor = (SolidColorBrush)this.TryFindResource("ValueSliderForeground");
            }
        }

        private void SliderClip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click toggles the local field, then pushes it through ClipSetState so the
            // property and the visible canvas follow.
            clipOpen = !clipOpen;
            ClipSetState(clipOpen);

        }
    }
}
