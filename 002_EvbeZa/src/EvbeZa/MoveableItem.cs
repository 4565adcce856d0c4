using System.Windows;
using System.Windows.Controls;

namespace EvbeZa
{
    /// <summary>
    /// Item container of a DragMoveItemsControl. MarkedAsMoving is set by the control while the
    /// item is marked, so item styles can show marked items with a trigger.
    /// </summary>
    public class MoveableItem : ContentControl
    {
        public static readonly DependencyProperty MarkedAsMovingProperty =
            DependencyProperty.Register(nameof(MarkedAsMoving), typeof(bool), typeof(MoveableItem), new FrameworkPropertyMetadata(false));

        static MoveableItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MoveableItem), new FrameworkPropertyMetadata(typeof(MoveableItem)));
        }

        public bool MarkedAsMoving
        {
            get => (bool)GetValue(MarkedAsMovingProperty);
            set => SetValue(MarkedAsMovingProperty, value);
        }
    }
}
