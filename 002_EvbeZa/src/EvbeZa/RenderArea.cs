using System;
using System.Windows;
using System.Windows.Media;

namespace EvbeZa.Utils
{
    /// <summary>
    /// An element whose look is drawn by its CustomRenderingDelegate. On each render the delegate
    /// draws into the area's DrawingVisual, and the area centres what was drawn in its own bounds,
    /// so a delegate can draw around the origin without knowing the area's size.
    /// </summary>
    public class RenderArea : FrameworkElement
    {
        private readonly DrawingVisual _visual = new DrawingVisual();
        private Action<RenderArea, DrawingVisual, DrawingContext> _customRenderingDelegate;

        public RenderArea()
        {
            AddVisualChild(_visual);
        }

        public Action<RenderArea, DrawingVisual, DrawingContext> CustomRenderingDelegate
        {
            get { return _customRenderingDelegate; }
            set
            {
                _customRenderingDelegate = value;
                InvalidateVisual();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");
            return _visual;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Without a delegate the visual is emptied, so nothing is drawn.
            using (DrawingContext dc = _visual.RenderOpen())
            {
                if (_customRenderingDelegate != null)
                    _customRenderingDelegate(this, _visual, dc);
            }

            Rect bounds = _visual.ContentBounds;
            _visual.Offset = bounds.IsEmpty
                ? new Vector()
                : new Vector((ActualWidth - bounds.Width) / 2 - bounds.X, (ActualHeight - bounds.Height) / 2 - bounds.Y);
        }
    }
}
