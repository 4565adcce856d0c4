/*
 * A stack panel that lets the user reorder its children by dragging them. A left press on a child
 * marked AllowsDrag, or on an AllowsDrag element inside a child marked AllowsDragOnChild, records
 * the source and the cursor in screen pixels. Moving past MinMouseMovement_X or MinMouseMovement_Y
 * starts the drag: children stop hit testing, the dragged child captures the mouse and a
 * translucent preview window follows the cursor. On release, ProcessDrop derives a target index
 * from the cursor and the children's screen positions, moves the child while keeping the first
 * FixedPosition child at its index, and StopChildrenReorderOperation resets the shared flags and
 * source. Visual child additions and removals are also reported through two events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EvbeZa
{
	public class DragmovePanel : StackPanel
	{
		/// <summary>
		/// Set by every left press, even when no draggable source is found; the first move past the
		/// threshold then calls StartDragDrop with a null source, which cancels at once.
		/// </summary>
		private bool _isMouseDown;

		/// <summary>
		/// True from the threshold crossing until StopChildrenReorderOperation; ProcessDrop moves a
		/// child only while it is set.
		/// </summary>
		private bool _isDragging;

		private Win32Point _startPoint;

		/// <summary>
		/// Drag threshold in screen pixels; MinMouseMovement_X and MinMouseMovement_Y start at it.
		/// </summary>
		private const int MIN_MOUSE_MOVEMENT_FOR_DRAG_START = 5;

		// property value indicating when a drag operation should effectively take part
		[DefaultValue(MIN_MOUSE_MOVEMENT_FOR_DRAG_START)]
		public double MinMouseMovement_X { get; set; } = MIN_MOUSE_MOVEMENT_FOR_DRAG_START;
		[DefaultValue(MIN_MOUSE_MOVEMENT_FOR_DRAG_START)]
		public double MinMouseMovement_Y { get; set; } = MIN_MOUSE_MOVEMENT_FOR_DRAG_START;

		private Win32Point _currMousePos;

		/// <summary>
		/// At the press this is the element marked AllowsDrag; StartDragDrop replaces it with the
		/// panel's direct child that contains it.
		/// </summary>
		private UIElement _realDragSource;
		/// <summary>
		/// Exists only while a drag is running; reposWnd does nothing while it is null.
		/// </summary>
		private ZZWindow _dragPreviewWindow;

		// dieses property wird zur verwendung in XAML benötigt
		#region dependency property AllowsDrag
		public static DependencyProperty AllowsDragProperty = DependencyProperty.RegisterAttached(
			"AllowsDrag", typeof(bool), typeof(UIElement), new PropertyMetadata(false));

		/// <summary>
		/// AllowsDrag takes effect on an element that is itself the press's source, or, under an
		/// AllowsDragOnChild source, on an element met while climbing from the hit point.
		/// </summary>
		public static void SetAllowsDrag(UIElement ue, bool v)
		{
			ue.SetValue(AllowsDragProperty, v);
		}

		public static bool GetAllowsDrag(UIElement ue)
		{
			return (bool)ue.GetValue(AllowsDragProperty);
		}
		#endregion dependency property AllowsDrag

		#region dependency property FixedPosition
		/// <summary>
		/// dieses property wird zur verwendung in XAML benötigt
		/// </summary>
		public static DependencyProperty FixedPositionProperty = DependencyProperty.RegisterAttached(
			"FixedPosition", typeof(bool), typeof(UIElement), new PropertyMetadata(false));

		/// <summary>
		/// ProcessDrop honours only the first child with this flag: it is lifted out around the
		/// move and put back at its own index.
		/// </summary>
		public static void SetFixedPosition(UIElement ue, bool v)
		{
			ue.SetValue(FixedPositionProperty, v);
		}

		public static bool GetFixedPosition(UIElement ue)
		{
			return (bool)ue.GetValue(FixedPositionProperty);
		}
		#endregion dependency property FixedPosition

		#region dependency property AllowsDragOnChild
		/// <summary>
		/// dieses property wird zur verwendung in XAML benötigt
		/// </summary>
		public static DependencyProperty AllowsDragOnChildProperty = DependencyProperty.RegisterAttached(
			"AllowsDragOnChild", typeof(bool), typeof(UIElement), new PropertyMetadata(false));

		/// <summary>
		/// Read from the press's source; when true, the press searches upward from the hit element
		/// for one marked AllowsDrag.
		/// </summary>
		public static void SetAllowsDragOnChild(UIElement ue, bool v)
		{
			ue.SetValue(AllowsDragOnChildProperty, v);
		}

		public static bool GetAllowsDragOnChild(UIElement ue)
		{
			return (bool)ue.GetValue(AllowsDragOnChildProperty);
		}
		#endregion dependency property AllowsDragOnChild

		// Hilfsklasse
		public struct Win32Point
		{
			/// <summary>
			/// Two 32-bit fields in declaration order, matching the point structure GetCursorPos
			/// fills.
			/// </summary>
			public Int32 X;
			public Int32 Y;

			/// <summary>
			/// The values are copied unchanged, so the Point is still in screen pixels until a
			/// device transform is applied.
			/// </summary>
			public static implicit operator Point(Win32Point point)
			{
				return new Point(point.X, point.Y);
			}

			public override string ToString()
			{
				return X.ToString() + "/" + Y.ToString();
			}
		}

		/// <summary>
		/// Reads the cursor in screen pixels, so every position in this panel is compared in screen
		/// coordinates, not WPF units; only the preview window's position is converted to WPF units.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		public static extern bool GetCursorPos(out Win32Point point);


		// C'tor ; setze das Background property, sonst wird keine Maus entdeckt
		static DragmovePanel()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DragmovePanel),
								   new FrameworkPropertyMetadata(typeof(DragmovePanel)));
			UIElement.AllowDropProperty.OverrideMetadata(typeof(DragmovePanel),
					new FrameworkPropertyMetadata(true));
			Panel.BackgroundProperty.OverrideMetadata(typeof(DragmovePanel),
					new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender |
															FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));
		}

		public DragmovePanel()
		{
			if(Background == null)
			{
				Background = Brushes.Transparent;
			}
		}

		/// <summary>
		/// Runs on each mouse move during a drag to keep the preview centred on the cursor.
		/// </summary>
		private void reposWnd()
		{
			if(_dragPreviewWindow != null)
			{
				Win32Point p;
				GetCursorPos(out p);
				// window positions are in WPF units, the cursor in screen pixels
				Point wpfCursor = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(p);

				// Centres the preview on the cursor; a 100x40 window at cursor 500/300 (at 100 %
				// scaling) gets Left 450 and Top 280.
				_dragPreviewWindow.Top = wpfCursor.Y - _dragPreviewWindow.ActualHeight / 2;
				_dragPreviewWindow.Left = wpfCursor.X - _dragPreviewWindow.ActualWidth / 2;
			}
		}

		// überschreibe die Mouse-Hook-Methoden
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Every left press arms move tracking before the search for a draggable source, so a
			// failed search still leaves _isMouseDown set.
			base.OnPreviewMouseLeftButtonDown(e);
			_isMouseDown = true;
			StartChildrenReorderOperation(e);
		}

		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// ProcessDrop runs before _isMouseDown is cleared because it moves a child only while
			// that flag is still true.
			base.OnPreviewMouseLeftButtonUp(e);
			ProcessDrop();
			_isMouseDown = false;
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			ProcessMouseMovement(e);
			base.OnPreviewMouseMove(e);
		}

		public struct ChildrenChanged_Args
		{
			public ChildrenChanged_Args(DependencyObject obj, int count)
			{
				ChildrenCount = count;
				Child = obj;
			}

			public int ChildrenCount { get; private set; }
			public DependencyObject Child { get; private set; }
		}

		public event EventHandler<ChildrenChanged_Args> VisualChildRemoved_Event;
		public event EventHandler<ChildrenChanged_Args> VisualChildAdded_Event;
		// bereitstellung von events, wenn childs hinzugefügt oder entfernt werden
		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);

			// The added event reports VisualChildrenCount as read in this override; the removed
			// event reports one less than that value.
			int childrenCount = VisualChildrenCount;
			if(visualAdded != null)
			{
				VisualChildAdded_Event?.Invoke(this, new ChildrenChanged_Args(visualAdded, childrenCount));
			}
			if(visualRemoved != null)
			{
				VisualChildRemoved_Event?.Invoke(this, new ChildrenChanged_Args(visualRemoved, childrenCount - 1));
			}
		}


		/// <summary>
		/// Presses whose source is the panel itself start nothing; otherwise the source is checked
		/// for AllowsDrag first, then for AllowsDragOnChild.
		/// </summary>
		private void StartChildrenReorderOperation(MouseButtonEventArgs e)
		{
			if(e.Source != this)
			{
				// A null or non-UIElement source gives null here, which is not true, so the press
				// is ignored.
				bool? dragAllowed = (e.Source as UIElement)?.GetValue(AllowsDragProperty) as bool?;
				if(dragAllowed == true)
				{
					_isMouseDown = true;
					_realDragSource = e.Source as UIElement;
					GetCursorPos(out _startPoint);
				}

				else
				{
					dragAllowed = (e.Source as UIElement)?.GetValue(AllowsDragOnChildProperty) as bool?;
					if(dragAllowed == true)
					{

						DependencyObject check = e.OriginalSource as DependencyObject;
						Visual vCheck = null;
						bool found = false;

						// Climbs from the hit element until an AllowsDrag UIElement is found, a
						// null parent ends the chain, or the panel is reached; the panel itself is
						// never tested.
						do
						{
							if(check == null) break;

							vCheck = check as UIElement;
							Visual otherVCheck = check as Visual;

							if(vCheck != null)
							{
								if(GetAllowsDrag(vCheck as UIElement))
								{
									found = true;
									break;
								}
							}

							if(vCheck != null && vCheck != null)
							{
								check = VisualTreeHelper.GetParent(vCheck);
							}
							// wegen der equals überschreibung ergibt das element sich selbst als parent
							// hier die alternative verwendet
							else if(otherVCheck != null)
							{
								check = VisualTreeHelper.GetParent(otherVCheck);
							}
							// a content element (e.g. a Run) is no visual; it climbs through its logical parent
							else
							{
								check = LogicalTreeHelper.GetParent(check);
							}

						} while(check != this);

						// The found element may lie deep inside a child; StartDragDrop later
						// climbs to the panel's direct child.
						if(found)
						{
							_isMouseDown = true;
							GetCursorPos(out _startPoint);
							_realDragSource = check as UIElement;

						}
					}
				}
			}
		}

		/// <summary>
		/// Climbs from source to the ancestor whose parent is this panel; if the chain ends before
		/// reaching the panel, the operation is cancelled.
		/// </summary>
		private void StartDragDrop(DependencyObject source)
		{
			_isDragging = true;

			_realDragSource = null;

			DependencyObject current = source;
			Visual dragSource = null;
			// Climbs until a parent is the panel: a TextBlock inside a Border child gives current
			// Border first, then current panel, so the Border becomes the dragged child.
			while(_realDragSource == null)
			{
				if(current == null)
				{
					StopChildrenReorderOperation();
					return;
				}
				dragSource = current as Visual;
				current = VisualTreeHelper.GetParent(dragSource);

				if(current == this)
				{
					_realDragSource = dragSource as UIElement;
				}
			}
			// Children stop hit testing while the dragged child holds capture, so moves and the
			// release keep tunnelling through this panel's preview handlers even outside its
			// bounds.
			setHitTestVisibility(false);
			_realDragSource.CaptureMouse();
			createPreviewWindow(_realDragSource);

			if(_dragPreviewWindow != null)
				_dragPreviewWindow.Show();
		}

		/// <summary>
		/// The preview is a rectangle of the child's actual size painted with a VisualBrush of it,
		/// in a window owned by the panel's window; it starts with its top-left corner at the
		/// cursor until reposWnd centres it.
		/// </summary>
		private void createPreviewWindow(Visual visual)
		{

			_dragPreviewWindow = new ZZWindow() { Background = Brushes.Transparent, Opacity = 0.8, Padding = new Thickness(0), ShowTitleBar = false, ShowInTaskbar = false, SizeToContent = SizeToContent.WidthAndHeight, Owner = Window.GetWindow(this) };

			Rectangle rect = new Rectangle(); rect.Width = ((FrameworkElement)visual).ActualWidth;
			rect.Height = ((FrameworkElement)visual).ActualHeight;
			rect.Fill = new VisualBrush(visual);
			_dragPreviewWindow.Content = rect;
			Win32Point p = new Win32Point();

			GetCursorPos(out p);
			Point wpfCursor = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(p);
			_dragPreviewWindow.Left = wpfCursor.X;
			_dragPreviewWindow.Top = wpfCursor.Y;
			_dragPreviewWindow.Show();
		}

		/// <summary>
		/// Can run with nothing started, since each step checks for null or just resets a flag; it
		/// is reached from the drop, a release seen during a move, and a failed StartDragDrop.
		/// </summary>
		private void StopChildrenReorderOperation()
		{
			if(_dragPreviewWindow != null)
			{
				_dragPreviewWindow.Close();
				_dragPreviewWindow = null;
			}
			_isMouseDown = false;
			_isDragging = false;
			if(_realDragSource != null)
				_realDragSource.ReleaseMouseCapture();
			// A later press that finds no draggable child must not drag this one again.
			_realDragSource = null;

			setHitTestVisibility(true);
		}


		/// <summary>
		/// SetCurrentValue changes the effective value without replacing a local value or binding,
		/// and InvalidateProperty makes WPF recompute it from those sources, restoring each child's
		/// own setting.
		/// </summary>
		private void setHitTestVisibility(bool visible)
		{
			if(!visible)
			{
				foreach(UIElement elem in InternalChildren)
				{

					UIElement ue = elem as UIElement;
					if(ue != null)
					{
						ue.SetCurrentValue(IsHitTestVisibleProperty, false);

					}
				}
			}

			else
			{
				foreach(UIElement elem in InternalChildren)
				{
					UIElement ue = elem as UIElement;
					if(ue != null)
					{
						ue.InvalidateProperty(IsHitTestVisibleProperty);
					}
				}
			}
		}

		private void ProcessMouseMovement(MouseEventArgs e)
		{
			if(_isMouseDown)
			{
				// A release that never reached OnPreviewMouseLeftButtonUp is caught here, and the
				// operation is cancelled without moving anything.
				if(e.MouseDevice.LeftButton != MouseButtonState.Pressed)
				{
					StopChildrenReorderOperation();
					return;
				}

				GetCursorPos(out _currMousePos);

				if(!_isDragging)
				{
					// The threshold is strict: from 100/100, a cursor at 106/101 starts the drag
					// (6 > 5), while 105/100 does not.
					if(Math.Abs(_startPoint.X - _currMousePos.X) > MinMouseMovement_X
						|| Math.Abs(_startPoint.Y - _currMousePos.Y) > MinMouseMovement_Y)
					{
						_isDragging = true;
						StartDragDrop(_realDragSource);
					}
				}

				if(_isDragging && _isMouseDown)
				{
					reposWnd();
				}
			}
		}

		private void ProcessDrop()
		{
			int FixedPositionChildIndex = -1;

			// suche nach FixedPosition Child
			foreach(UIElement uie in InternalChildren)
			{
				if(GetFixedPosition(uie))
				{
					FixedPositionChildIndex = InternalChildren.IndexOf(uie);
					break;
				}
			}

			// A plain click without a drag skips the move and only reaches the reset below.
			if(_isDragging && _isMouseDown && (_realDragSource != null))
			{
				int MouseOverChildIndex = -1;
				int count = 0;

				Win32Point pCursor;
				GetCursorPos(out pCursor);

				double orientationSign;

				if(Orientation == Orientation.Horizontal)
				{
					// Right or down gives +1; equal coordinates give -1.
					orientationSign = (_startPoint.X < pCursor.X) ? +1 : -1;
				}
				else
				{
					orientationSign = (_startPoint.Y < pCursor.Y) ? +1 : -1;
				}

				// Counts the other children the cursor has passed: forward, every child whose
				// start edge is at or before the cursor; backward, every child whose far edge lies
				// before it. At 100 % scaling, with children A 0–100, B 100–200, C 200–300 and D
				// 300–400 and B dragged right to 250, A and C count but D stops the loop, so the
				// count is 2 and the order becomes A, C, B, D.
				foreach(UIElement uie in InternalChildren)
				{
					if(uie != _realDragSource)
					{
						Point p = uie.PointToScreen(new Point(0, 0));

						double pos, uiePos;
						double uieLength = 0;
						FrameworkElement fe = uie as FrameworkElement;

						if(Orientation == Orientation.Horizontal)
						{
							pos = pCursor.X;
							uiePos = p.X;
							if(fe != null)
							{
								uieLength = fe.ActualWidth;
							}
						}
						else
						{
							pos = pCursor.Y;
							uiePos = p.Y;
							if(fe != null)
							{
								uieLength = fe.ActualHeight;
							}
						}

						if(orientationSign > 0)
						{
							if(pos < uiePos)
								break;
							count++;
						}
						else if(orientationSign < 0)
						{
							if(!(pos > uiePos + uieLength))
								break;
							count++;
						}
					}
				}

				MouseOverChildIndex = count;

				// falls ziel auf eigenes element gelegt wurde entferne ziel-markierung
				if(MouseOverChildIndex == InternalChildren.IndexOf(_realDragSource))
				{
					MouseOverChildIndex = -1;
				}

				if(MouseOverChildIndex != -1)
				{
					UIElement fixedChild = null;
					if(FixedPositionChildIndex != -1)
					{
						// The fixed child is taken out as well, so when it was counted among the
						// siblings before the cursor the target index drops by one.
						if(FixedPositionChildIndex - (InternalChildren.IndexOf(_realDragSource) < FixedPositionChildIndex ? 1 : 0) < MouseOverChildIndex)
							MouseOverChildIndex--;
						// With children F (fixed), A, B, C and C dragged to just before A, the
						// count is 1 and drops to 0; F and C are removed, C is inserted at 0 and F
						// back at 0, giving F, C, A, B.
						fixedChild = InternalChildren[FixedPositionChildIndex];
						InternalChildren.RemoveAt(FixedPositionChildIndex);
					}

					InternalChildren.Remove(_realDragSource);

					// A target past the end of the remaining children appends the dragged one.
					if(InternalChildren.Count < MouseOverChildIndex)
					{
						InternalChildren.Add(_realDragSource);
					}
					else
					{
						InternalChildren.Insert(MouseOverChildIndex, _realDragSource);
					}
					if(FixedPositionChildIndex != -1)
					{
						InternalChildren.Insert(FixedPositionChildIndex, fixedChild);
					}
				}
			}
			// Every release ends the operation, whether or not a child was moved.
			StopChildrenReorderOperation();
		}
	}
}
