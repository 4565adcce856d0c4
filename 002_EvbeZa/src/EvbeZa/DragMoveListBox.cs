using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvbeZa
{
    /// <summary>
    /// ListBox whose items the user reorders by dragging them with the left mouse button. While
    /// the dragged item passes over another item, ItemRequestsMove asks the owner of the items to
    /// move it there; the handler does the move and reports it through MoveArgs.Moved, and the
    /// drag then continues from the new position.
    /// </summary>
    public class DragMoveListBox : ListBox
    {
        /// <summary>
        /// The item at OldIndex is asked to go to NewIndex. The handler sets Moved when it moved it.
        /// </summary>
        public class MoveArgs : EventArgs
        {
            public MoveArgs(int oldIndex, int newIndex)
            {
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            public int OldIndex { get; private set; }
            public int NewIndex { get; private set; }
            public bool Moved { get; set; }
        }

        public event EventHandler<MoveArgs> ItemRequestsMove;

        /// <summary>
        /// Index of the item being dragged, -1 while no item is pressed.
        /// </summary>
        private int _dragIndex = -1;
        private Point _dragStart;
        private bool _dragging;

        public DragMoveListBox()
        {
            PreviewMouseLeftButtonDown += DragMoveListBox_PreviewMouseLeftButtonDown;
            PreviewMouseMove += DragMoveListBox_PreviewMouseMove;
            PreviewMouseLeftButtonUp += DragMoveListBox_PreviewMouseLeftButtonUp;
        }

        private int IndexAt(Point position)
        {
            var hit = InputHitTest(position) as DependencyObject;
            if (hit == null) return -1;
            var container = ItemsControl.ContainerFromElement(this, hit) as ListBoxItem;
            return container == null ? -1 : ItemContainerGenerator.IndexFromContainer(container);
        }

        private void DragMoveListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(this);
            _dragIndex = IndexAt(_dragStart);
            _dragging = false;
        }

        private void DragMoveListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragIndex < 0 || e.LeftButton != MouseButtonState.Pressed) return;

            Point position = e.GetPosition(this);
            // The drag starts once the mouse has left the system's drag threshold around the press point.
            if (!_dragging &&
                Math.Abs(position.X - _dragStart.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(position.Y - _dragStart.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            _dragging = true;

            int target = IndexAt(position);
            if (target < 0 || target == _dragIndex) return;

            var args = new MoveArgs(_dragIndex, target);
            ItemRequestsMove?.Invoke(this, args);
            if (args.Moved)
            {
                _dragIndex = target;
                SelectedIndex = target;
            }
        }

        private void DragMoveListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _dragIndex = -1;
            _dragging = false;
        }
    }
}
