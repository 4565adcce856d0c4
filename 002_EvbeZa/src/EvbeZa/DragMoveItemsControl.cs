/*
 * An ItemsControl that lets the user mark items by clicking, with Ctrl to toggle and Shift to
 * select a range, and then drag the marked items onto another item. Marks are kept both as each
 * MoveableItem's MarkedAsMoving flag and in the ordered _itemsMarkedToBeMoved list; the last entry
 * in that list is the anchor for Shift ranges. A left press records where the drag starts and on
 * which item, PreviewMouseMove turns that into dragging once the cursor has moved far enough, and
 * depending on MoveOn either each later move or the release raises ItemRequestsMove once per
 * marked item. Handlers do the reordering themselves; the control only reports subject and
 * destination. A transparent owned window follows the cursor and, in MouseUp mode, previews the
 * dragged items; Escape or leaving the control to the left or top cancels.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using ZZHelper;

namespace EvbeZa
{
    public enum EMoveOn
    {
        MouseMove
        ,MouseUp
    }

    public class DragMoveItemsControl : ItemsControl
    {
        /// <summary>
        /// Threshold in screen pixels along either axis. Example: a press at (100,100) and a cursor
        /// at (104,106) give a diff of (-4,-6), and since 6 &gt; 5 a drag begins.
        /// </summary>
        const int MOUSEMOVE_STARTDRAG = 5;

        public static readonly DependencyProperty IsMoveableProperty;

        public static readonly DependencyProperty MultipleSelectionProperty;

        /// <summary>
        /// Two ints in the layout GetCursorPos fills; the implicit conversion lets screen positions
        /// be used directly as WPF Points.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }
        public static POINT GetCursorPosition()
        {
            POINT p;
            GetCursorPos(out p);
            return p;
        }

        /// <summary>
        /// A struct held in a field and changed in place; the Draginfo property hands callers a
        /// copy, so their changes do not reach the control.
        /// </summary>
        public struct TDragInfo
        {
            /// <summary>
            /// True only when the pressed item exists and was already marked, so a drag can only
            /// start from a marked item.
            /// </summary>
            public bool IsValidDragStartPoint { get => DragStartElement?.MarkedAsMoving ?? false; }
            public Point DragStartPoint;                
            public MoveableItem DragStartElement;                
            public bool Dragging;
        }

        /// <summary>
        /// Only when true can a release with Ctrl held be reported as a copy (see moveTo).
        /// </summary>
        public bool SupportsCoping;

        #region PSelectionOnMouseUpEvent      
        /// <summary>
        /// Whether a selection change marks the mouse event as handled, which stops it reaching
        /// handlers further along the route.
        /// </summary>
        public bool HandleMouseUpEvent_OnSelection { get; set; } = true;
        #endregion PSelectionOnMouseUpEvent 

        #region Members        
        private Point _currPoint;


        private Window _previewWindow;
        private EMoveOn _MoveOn = EMoveOn.MouseMove;
        /// <summary>
        /// Kept from the last left press and passed to move handlers as OriginalArgs; cleared when
        /// the button is released.
        /// </summary>
        private MouseButtonEventArgs _lastLeftButtonDownEventArgs;
        private TDragInfo _dragInfo;
        /// <summary>
        /// Polls Escape every 100 ms while the control is loaded, independent of which element
        /// receives keyboard events.
        /// </summary>
        private DispatcherTimer _keyDownTimer;
        private List<MoveableItem> _itemsMarkedToBeMoved = new List<MoveableItem>();
        #endregion Members

        #region Win32
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);
        #endregion Win32

        #region Constructor

        static DragMoveItemsControl()
        {
            // Containers keep the plain ItemsControl default style rather than looking up one
            // keyed on this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DragMoveItemsControl), new FrameworkPropertyMetadata(typeof(ItemsControl)));
            // Attached property that FindVisualParent checks along the path from the clicked
            // element up to its container; a click only counts when some element on that path has
            // it set.
            IsMoveableProperty = DependencyProperty.RegisterAttached("IsMoveable", typeof(bool), typeof(DependencyObject), new PropertyMetadata(false));
            MultipleSelectionProperty = DependencyProperty.Register(nameof(MultipleSelection), typeof(bool), typeof(DragMoveItemsControl), new PropertyMetadata(true));
        }   

        public DragMoveItemsControl():base()
        {
            _dragInfo = new TDragInfo();
            _keyDownTimer = new DispatcherTimer();            
            configureDispatcherTimer();
            MouseLeave += DragMoveItemsControl_MouseLeave;
            KeyDown += DragMoveItemsControl_KeyDown;
            Loaded += DragMoveItemsControl_Loaded;
            Unloaded += DragMoveItemsControl_Unloaded;
            PreviewMouseMove += DragMoveItemsControl_PreviewMouseMove;
            MouseMove += DragMoveItemsControl_MouseMove;

            PreviewMouseLeftButtonDown += DragMoveItemsControl_PreviewMouseDown_Up;
            PreviewMouseLeftButtonUp += DragMoveItemsControl_PreviewMouseDown_Up;
            MouseLeftButtonUp += DragMoveItemsControl_LeftButtonUp;
            ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
          
        }
        #endregion Constructor

        #region Events

        public event EventHandler<MoveArgs> ItemRequestsMove;
        public event EventHandler<ItemSelectionArgs> ItemRequestsSelection;

        #endregion Events

        #region JQuery-Like AttachedProperty

        // Container erstellen, der ein Element von ItemsControl darstellt.
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MoveableItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Items that are not already MoveableItem instances are wrapped in a new one, so every
            // container can carry MarkedAsMoving.
            return new MoveableItem();
        }

        public static bool GetIsMoveable(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMoveableProperty);
        }

        public static void SetIsMoveable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMoveableProperty, value);
        }

        #endregion JQuery-Like AttachedProperty

        #region Properties

        public bool MultipleSelection { get => (bool)GetValue(MultipleSelectionProperty); set => SetValue(MultipleSelectionProperty, value); }

        public TDragInfo Draginfo => _dragInfo;

        public EMoveOn MoveOn { get => _MoveOn; set => _MoveOn = value; }


        #endregion Properties

        #region Selection and funcs

        #region EventHandler
        private void DragMoveItemsControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                stopDragging();
               
            }
        }

        private void DragMoveItemsControl_MouseLeave(object sender, MouseEventArgs e)
        {
            var mousePos = GetCursorPosition();
            // GetCursorPos gives screen pixels; PointFromScreen turns them into coordinates
            // relative to this control.
            var rel = this.PointFromScreen(mousePos);

            // Only leaving past the left or top edge cancels; leaving right or below keeps the
            // drag alive.
            if (rel.X < 0 || rel.Y < 0)
            {
                stopDragging();
               
            }
        }

        private void DragMoveItemsControl_Loaded(object sender, RoutedEventArgs e)
        {                 
            // The preview window is created here because its Owner must be the window this control
            // has been placed in.
            initPreviewWnd();
            _keyDownTimer.Start();
        }

        private void DragMoveItemsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _keyDownTimer.Stop();            
        }

        private void DragMoveItemsControl_MouseMove(object sender, MouseEventArgs e)
        {

            // The preview window trails the cursor by 1 unit so it does not sit directly under the
            // pointer; the cursor's screen pixels are turned into the WPF units of window positions.
            if (_dragInfo.Dragging)
            {
                Point currentPosition = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(GetCursorPosition());
                _previewWindow.Top = currentPosition.Y + 1;
                _previewWindow.Left = currentPosition.X + 1;
                e.MouseDevice.SetCursor(Cursors.Hand);
                _previewWindow.Show();
            }
            else
            {
                // Reached on every move when not dragging, so the arrow cursor is restored and the
                // preview hidden.
                e.MouseDevice.SetCursor(Cursors.Arrow);
                _previewWindow.Hide();
            }

        }

        /// <summary>
        /// Clears both the MarkedAsMoving flags and the list, keeping the two in step.
        /// </summary>
        public void ClearItemsMarked()
        {
            foreach (var item in _itemsMarkedToBeMoved)
            {
                item.MarkedAsMoving = false;
            }
            _itemsMarkedToBeMoved.Clear();
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so it reflects later changes and keeps the
        /// marking order.
        /// </summary>
        public IEnumerable<MoveableItem> GetItemsMarked()
        {
            return _itemsMarkedToBeMoved;
        }
      
        private void DragMoveItemsControl_LeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            // In MouseUp mode the move is reported once, at the release point; in MouseMove mode
            // it was already reported while moving.
            if (_dragInfo.Dragging && MoveOn == EMoveOn.MouseUp)
            {
                var currentPosition = GetCursorPosition();
                var diff = _dragInfo.DragStartPoint - currentPosition;
                move(e);
            }


            // Resetting here ends any drag, and refreshPreview then clears the preview content.
            _lastLeftButtonDownEventArgs = null;
            _dragInfo.Dragging = false;
            refreshPreview(e);
        }

        /// <summary>
        /// Handles both press and release of the left button. Without Shift, selection runs on
        /// both; with Shift, only on the press, so a range is not applied a second time on release.
        /// </summary>
        private void DragMoveItemsControl_PreviewMouseDown_Up(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {         
                _lastLeftButtonDownEventArgs = e;
            }

                  
            if (Keyboard.PrimaryDevice.Modifiers.HasFlag(ModifierKeys.Shift) && e.LeftButton == MouseButtonState.Pressed 
               || !Keyboard.PrimaryDevice.Modifiers.HasFlag(ModifierKeys.Shift))
                selectItem(e);           

            if(e.ChangedButton== MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                // Screen pixels, as compared later with GetCursorPosition in PreviewMouseMove.
                _dragInfo.DragStartPoint = GetCursorPosition();

                var mousePosition = this.TranslatePoint(_dragInfo.DragStartPoint, null);
                bool hadMoveableFlag = false;
                // The pressed item is kept only when an element between the clicked one and its
                // container carries IsMoveable; otherwise no drag can start from this press.
                _dragInfo.DragStartElement = FindVisualParent<MoveableItem>((e.OriginalSource as DependencyObject),ref hadMoveableFlag);
                if (!hadMoveableFlag)
                    _dragInfo.DragStartElement = null;
                
            }
        }

        private void DragMoveItemsControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var currentPosition = GetCursorPosition();
            var diff = _dragInfo.DragStartPoint - currentPosition;
            
            bool shouldDrag;
            // Dragging needs the button held, movement past the threshold on either axis, a marked
            // start item and at least one marked item; any other case ends a drag.
            if (e.LeftButton == MouseButtonState.Pressed &&
                (Math.Abs(diff.X) > MOUSEMOVE_STARTDRAG || Math.Abs(diff.Y) > MOUSEMOVE_STARTDRAG) &&
                _dragInfo.IsValidDragStartPoint)
            {
                shouldDrag = _itemsMarkedToBeMoved.Count > 0;
            }
            else
            {
                shouldDrag = false;
            }

            // The preview is rebuilt only when the dragging state flips, not on every move.
            if (shouldDrag != _dragInfo.Dragging)
            {
                _dragInfo.Dragging = shouldDrag;
                refreshPreview(e);
            }

            if (_dragInfo.Dragging && MoveOn == EMoveOn.MouseMove)
                move(e);
        }

       

        /// <summary>
        /// Clearing DragStartElement makes IsValidDragStartPoint false, so a cancelled drag cannot
        /// resume while the button is still held; a new press is needed.
        /// </summary>
        private void stopDragging()
        {
            Mouse.SetCursor(Cursors.Arrow);
            _previewWindow.Hide();
            _dragInfo.Dragging = false;
            _dragInfo.DragStartElement = null;
            refreshPreview(null);
        }
        #endregion EventHandler

        private void initPreviewWnd()
        {
            // A borderless, transparent window owned by the host window that neither activates nor
            // takes focus, so it can trail the cursor without disturbing the drag.
            _previewWindow = new Window()
            {
                SizeToContent = SizeToContent.WidthAndHeight,               
                Background = Brushes.Transparent, 
                Padding = new Thickness(0),
                IsHitTestVisible = false,

                Content = null,
                AllowsTransparency = true,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                Owner = Window.GetWindow(this),
                Focusable = false,
                ShowActivated = false
            };
            _previewWindow.MouseEnter += (o, a) =>

            {
            };
        }
        /// <summary>
        /// Called on press and release. Returns early while dragging, so releasing after a drag
        /// leaves the marks unchanged. Items whose click path carries no IsMoveable flag are
        /// ignored.
        /// </summary>
        private void selectItem(MouseButtonEventArgs e)
        {
            if (_dragInfo.Dragging)
                return;                         

            bool hadMoveableFlag = false;
            var itemClicked = FindVisualParent<MoveableItem>(
                                         (DependencyObject)e.OriginalSource, ref hadMoveableFlag);

            if (hadMoveableFlag == false)
                itemClicked = null;

            if (itemClicked == null)
                return;

            var indexClicked = ItemContainerGenerator.IndexFromContainer(itemClicked);

            // Ctrl toggles one item, and only on release of the left button. Handlers may cancel
            // through ItemSelectionArgs.Cancel before the flag and the list change.
            if (MultipleSelection && Keyboard.PrimaryDevice.Modifiers == ModifierKeys.Control && e.LeftButton == MouseButtonState.Released && e.ChangedButton == MouseButton.Left)
            {
                var selargs = new ItemSelectionArgs()
                {
                    MouseArgs = e,
                    Item = itemClicked,
                    Action = ItemSelectionArgs.EAction.CtrlModifier | (itemClicked.MarkedAsMoving == false ? ItemSelectionArgs.EAction.Select : ItemSelectionArgs.EAction.Unselect)
                };
                InvokeItemRequestsSelection(selargs);
                if (selargs.Cancel)
                    return;
                itemClicked.MarkedAsMoving = !itemClicked.MarkedAsMoving;

                if (itemClicked.MarkedAsMoving)
                    _itemsMarkedToBeMoved.Add(itemClicked);
                else
                    _itemsMarkedToBeMoved.Remove(itemClicked);
                e.Handled = HandleMouseUpEvent_OnSelection;

            }
            else if (MultipleSelection && Keyboard.PrimaryDevice.Modifiers == ModifierKeys.Shift)
            {
                // The anchor is the most recently added mark; with no marks, or a clicked item
                // that has no index, nothing happens.
                var anchorIndex = _itemsMarkedToBeMoved.Count > 0 ? ItemContainerGenerator.IndexFromContainer(_itemsMarkedToBeMoved[_itemsMarkedToBeMoved.Count - 1]) : -1;

                if (anchorIndex == -1 || indexClicked == -1)
                    return;

                var min = Math.Min(anchorIndex, indexClicked);
                var max = Math.Max(anchorIndex, indexClicked);


                // Always true here, because this branch requires the modifiers to be exactly Shift,
                // so the old marks are always replaced.
                if (!Keyboard.PrimaryDevice.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    //remove all previous marked items
                    foreach (var c in _itemsMarkedToBeMoved)
                    {
                        c.MarkedAsMoving = false;
                    }

                    _itemsMarkedToBeMoved.Clear();
                }

                var mark = false;
                var newItemsMarked = new List<MoveableItem>();
                // Indices without a generated container are skipped, and a handler may cancel each
                // item on its own, so the range can end up with gaps.
                for (var index = min; index <= max; index++)
                {
                    var container = ItemContainerGenerator.ContainerFromIndex(index) as MoveableItem;
                    if (container != null)
                    {
                        var selargs = new ItemSelectionArgs()
                        {
                            MouseArgs = e,
                            Item = container,
                            Action = ItemSelectionArgs.EAction.ShiftModifier | ItemSelectionArgs.EAction.Select
                        };
                        InvokeItemRequestsSelection(selargs);
                        if (selargs.Cancel)
                            continue;
                        mark = true;
                        container.MarkedAsMoving = true;
                        newItemsMarked.Add(container);
                    }
                }
                // Reversing makes the clicked item the last entry and so the next anchor. Example:
                // anchor 5, click 2 gives 5,4,3,2; a following Shift-click on 8 then spans 2 to 8.
                if (indexClicked < anchorIndex)
                    newItemsMarked.Reverse();
                if (mark)
                {
                    _itemsMarkedToBeMoved.AddRange(newItemsMarked);
                    e.Handled = HandleMouseUpEvent_OnSelection;
                }

            }
            else if (Keyboard.PrimaryDevice.Modifiers == ModifierKeys.None)
            {
                // A press on an unmarked item, or a release on a marked one, replaces all marks
                // with that item. A press on an already marked item keeps the group so it can be
                // dragged; releasing without dragging then narrows the marks to that item.
                if ((e.LeftButton == MouseButtonState.Pressed && !_itemsMarkedToBeMoved.Contains(itemClicked)) || (e.LeftButton == MouseButtonState.Released && _itemsMarkedToBeMoved.Contains(itemClicked)))
                {
                    foreach (var c in _itemsMarkedToBeMoved)
                    {
                        c.MarkedAsMoving = false;
                    }

                    // The old marks are cleared before handlers are asked, so cancelling here
                    // leaves nothing marked.
                    _itemsMarkedToBeMoved.Clear();
                    {
                        var selargs = new ItemSelectionArgs()
                        {
                            MouseArgs = e,
                            Item = itemClicked,
                            Action = ItemSelectionArgs.EAction.NoModifier | ItemSelectionArgs.EAction.Select
                        };
                        InvokeItemRequestsSelection(selargs);
                        if (selargs.Cancel == true)
                        {                       
                            
                            return;
                        }
                        itemClicked.MarkedAsMoving = true;
                        _itemsMarkedToBeMoved.Add(itemClicked);

                        e.Handled = HandleMouseUpEvent_OnSelection;
                    }
                }
            }

        }

        private void InvokeItemRequestsSelection(ItemSelectionArgs args)
        {
            ItemRequestsSelection?.Invoke(this, args);
        }

      

        #endregion Selection and funcs

        #region Move operation

        /// <summary>
        /// Reports a move only during a valid drag; the hovered item is found from the event's
        /// original source whether or not it carries IsMoveable.
        /// </summary>
        private void move(MouseEventArgs e)
        {
            if (_dragInfo.Dragging == true && _dragInfo.IsValidDragStartPoint)
            {                             
                bool hadMoveableFlag = false;
                var itemHovered = FindVisualParent<MoveableItem>
                                            ((DependencyObject)e.OriginalSource,ref hadMoveableFlag);
                _currPoint = GetCursorPosition();

                moveTo(itemHovered, _currPoint, e);
            }
        }

        /// <summary>
        /// Raises one ItemRequestsMove per marked item, in marking order, all with the same
        /// destination and screen point. In MouseMove mode this repeats on every mouse move during
        /// a drag.
        /// </summary>
        private void moveTo(MoveableItem dest, Point point, MouseEventArgs mouseArgs)
        {            
            foreach (var selItem in _itemsMarkedToBeMoved)
            {                
                moveTo(selItem, dest, point, mouseArgs);            
            }

            refreshPreview(null);
        }

        /// <summary>
        /// A marked item hovered over itself produces no event. A null target means the cursor is
        /// over no container, so destination is null as well.
        /// </summary>
        private void moveTo(MoveableItem item, MoveableItem target, Point point, MouseEventArgs mouseArgs)
        {
            if (item == target)
                return;
            if (item==null)
                return;

            var ctrlPressed = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) ;
            var args = new MoveArgs()
            {
                destinationContainer = target,
                subjectContainer = item,
                subject = ItemContainerGenerator.ItemFromContainer(item),
                destination = target == null ? null : ItemContainerGenerator.ItemFromContainer(target),

                destinationPoint = point,
                OriginalArgs = _lastLeftButtonDownEventArgs,
                MovedOrCopied = false,
                IsCopy = (SupportsCoping && mouseArgs.RoutedEvent == ListBoxItem.MouseLeftButtonUpEvent && ctrlPressed)
            };

            ItemRequestsMove?.Invoke(this, args);
        }



        public class ItemSelectionArgs
        {
            /// <summary>
            /// Bits 0 and 1 carry the modifier and bits 2 and 3 the action, so one modifier and one
            /// action combine with |; NoModifier adds no bit.
            /// </summary>
            public enum EAction
            {
                Select = 1 << 2,
                Unselect = 1 << 3,

                NoModifier = 0,
                CtrlModifier = 1 << 0,
                ShiftModifier = 1 << 1
            }
            public bool Cancel;
            public MoveableItem Item;
            public EAction Action;
            public MouseButtonEventArgs MouseArgs;

            /// <summary>
            /// Shallow copy: the item and the mouse arguments are shared with the original.
            /// </summary>
            public ItemSelectionArgs Copy()
            {
                return new ItemSelectionArgs()
                {
                    Cancel = this.Cancel,
                    Item = this.Item,
                    Action = this.Action,
                    MouseArgs = this.MouseArgs
                };
            }
        }

        public class MoveArgs
        {
            public object subject;
            public object destination;
            public MoveableItem subjectContainer;
            public MoveableItem destinationContainer;
            public bool MovedOrCopied;
            public EventArgs OriginalArgs;
            public bool IsCopy;
            public Point destinationPoint;
        }

        #endregion Move operation

        #region Helper

        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type P, never the child
        /// itself. The flag is OR-ed with IsMoveable of every element passed, up to and including
        /// the one returned, so callers must start it at false. Elements that are not visuals end
        /// the walk with null.
        /// </summary>
        private P FindVisualParent<P>(DependencyObject child, ref bool elementHadMoveableFlag) where P : DependencyObject
        {
            elementHadMoveableFlag = elementHadMoveableFlag || (child != null && GetIsMoveable(child));

            if (!(child is Visual) && !(child is System.Windows.Media.Media3D.Visual3D))
                return null;

            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return null;

            var parentAsP = parent as P;
            if (parentAsP != null)
            {
                elementHadMoveableFlag = elementHadMoveableFlag || GetIsMoveable(parentAsP);
                return parentAsP;
            }

            return FindVisualParent<P>(parent, ref elementHadMoveableFlag);
        }

        #region Preview       
        /// <summary>
        /// The preview gets content only in MouseUp mode while dragging; in every other state it is
        /// emptied.
        /// </summary>
        private void refreshPreview(MouseEventArgs e)
        {
            if (MoveOn == EMoveOn.MouseUp)
            {
                if (_dragInfo.Dragging == true)
                {                
                    var ctrl = createPreviewContent(out var w, out var h);
                    if (w * h == 0 || ctrl ==null)
                    {
                        _previewWindow.Content = null;
                        return;
                    }
                     
                    _previewWindow.Content = ctrl;
                }
                else
                {
                    _previewWindow.Content = null;
                }
            }
            else
            {
                _previewWindow.Content = null;
            }
        }

        /// <summary>
        /// Builds cards from the first three marked items that contain a FrameworkElement tagged
        /// "MovePreview", painted with a VisualBrush. The returned width and height are those of
        /// the last card found; no card, or a zero size, gives null.
        /// </summary>
        private UIElement createPreviewContent(out double width,out double height)
        {            
            List<Tuple<Size, Brush>> items = new List<Tuple<Size, Brush>>();
            width = height = 0;

            //render up to three previev items..
            for (int i = 0; i < _itemsMarkedToBeMoved.Count && i < 3; i++)
            {
                var previewElement = _itemsMarkedToBeMoved[i].FindVisualChildrenOfType<FrameworkElement>().FirstOrDefault(x => x.Tag?.ToString() == "MovePreview");

                if(previewElement !=null)
                {
                    VisualBrush vb = new VisualBrush(previewElement);

                    height = previewElement.ActualHeight;
                    width = previewElement.ActualWidth;

                    items.Add(new Tuple<Size, Brush>(new Size(width, height), vb));
                }
            }
            if (items.Count == 0 || height*width == 0)
            { return null;  }

            Grid g = new Grid();            

            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            int offset = 0;
            // FindResource throws when "DefaultBorderBrush" cannot be found from this control.
            Brush defaultBorderBrush = (Brush)FindResource("DefaultBorderBrush");
            foreach (var item in items)
            {
                Border previewCopy = new Border();
                previewCopy.HorizontalAlignment = HorizontalAlignment.Left;
                previewCopy.VerticalAlignment = VerticalAlignment.Top;
                previewCopy.Height = item.Item1.Height;
                previewCopy.Width = item.Item1.Width;   
                previewCopy.BorderThickness = new Thickness(2);
                previewCopy.BorderBrush = defaultBorderBrush; 
                previewCopy.Background = item.Item2;                
                g.Children.Add(previewCopy);
                // Cards share column 0 and step down and right by 10 units each, at offsets 0, 10
                // and 20.
                previewCopy.Margin = new Thickness(offset, offset,0, 0);
                offset += 10;
            }

            // Shows the total number of marked items, not only those drawn: with 7 marked there
            // are three cards and the label reads 7.
            TextBlock countLabel = new TextBlock() { Text = _itemsMarkedToBeMoved.Count.ToString(), HorizontalAlignment = HorizontalAlignment.Right,Background=Brushes.Black,Foreground=Brushes.White, VerticalAlignment = VerticalAlignment.Top };
            g.Children.Add(countLabel);


            Border mainBorder = new Border();//container border
            mainBorder.BorderThickness = new Thickness(0);
           mainBorder.Padding = new Thickness(0);

            mainBorder.Child = g;
            Grid.SetColumn(countLabel, 1);

            items.Clear();
            return mainBorder;
        }
        #endregion

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {

        }

        private void configureDispatcherTimer()
        {
            _keyDownTimer.Tick += KeyDownTimer_Tick;
            // 100 ms between polls.
            _keyDownTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
        }

        [System.Diagnostics.DebuggerStepThrough]
        private void KeyDownTimer_Tick(object sender, EventArgs e)
        {
            // Escape only cancels an active drag; at other times the poll does nothing.
            if (Keyboard.IsKeyDown(Key.Escape) && _dragInfo.Dragging)
            {
                stopDragging();
              
            }           
        }


        #endregion Helper
    }
}
