/*
 * Keeps WPF windows placed relative to other windows in three ways: docked windows aligned to a
 * target window, the owner's content area or a screen; floating windows stacked in columns from
 * the top-left or bottom-right corner of their owner; and overlay windows that cover another
 * window. ConfigureAsDockedWindow and ConfigureAsFloatingWindow create the entries and put them in
 * static lists. Event handlers on owners, dock targets and the windows themselves then call
 * UpdatePositionAndSize, which sizes through RescaleWindow, computes a position and writes both to
 * the window. undockWindow moves an entry into the Saved lists so redockWindow can rebuild it with
 * the same settings. Blocking moves works through a WndProc hook that swallows SC_MOVE.
 */
using System;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using EvbeZa;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Forms;
using System.Diagnostics;
using System.Windows.Threading;

namespace ZZHelper
{
    /// <summary>
    /// All state lives in static fields, so registrations are shared by every window in the
    /// process. The event handlers are static methods that find their entry by looking up the
    /// sender in these lists.
    /// </summary>
    public static class WindowHelper
    {
        #region Fields

        /// <summary>
        /// Frame border sizes are read from SystemParameters once, when the class is first used, so
        /// later changes to system settings are not picked up.
        /// </summary>
        private static double v_borderNotMaximized = SystemParameters.ResizeFrameHorizontalBorderHeight;
        private static double h_borderNotMaximized = SystemParameters.ResizeFrameVerticalBorderWidth;
        /// <summary>
        /// Docked entries of undocked windows, kept so redockWindow can rebuild the docking with
        /// the same target, offset, alignment and percentages. WindowInstance_Closed drops a
        /// window's entry when it closes.
        /// </summary>
        private static List<DockedWindow> SavedDockedWindows = new List<DockedWindow>();
        /// <summary>
        /// Floating entries saved by undockWindow for redockWindow. ConfigureAsFloatingWindow also
        /// draws the next Index from here when the target list is empty.
        /// </summary>
        private static List<FloatingWindow> SavedFloatingWindows = new List<FloatingWindow>();
        /// <summary>
        /// Active docked registrations. The DockTo_* and owner handlers scan this list by reference
        /// to find the entries they must update.
        /// </summary>
        private static List<DockedWindow> DockedWindows = new List<DockedWindow>();
        /// <summary>
        /// Floating entries with direction Top_Left, kept sorted by Index through
        /// OrderFloatingListsByIndex. List order decides which windows count as predecessors when
        /// columns are filled and stacked.
        /// </summary>
        private static List<FloatingWindow> LeftTop_Windows = new List<FloatingWindow>();
        /// <summary>
        /// Floating entries for every direction other than Top_Left, because GetList sends all of
        /// them here.
        /// </summary>
        private static List<FloatingWindow> RightBottom_Windows = new List<FloatingWindow>();
        #endregion

        #region Structures
        /// <summary>
        /// A rectangle given as left, top, width and height. It is the type that GetBounds and
        /// GetContentBounds return, and the type used for the available space in RescaleWindow.
        /// </summary>
        public struct Bounds
        {
            public double Left;
            public double Top;
            public double Width;
            public double Height;
            public Bounds(double left, double top, double width, double height)
            {
                Left = left;
                Top = top;
                Width = width;
                Height = height;
            }
        }
        /// <summary>
        /// Two x and two y coordinates with value equality over all four fields.
        /// </summary>
        public struct Position
        {
            public double x0;
            public double x1;
            public double y0;
            public double y1;
            public Position(double _x0, double _x1, double _y0, double _y1)
            {
                x1 = _x1;
                y1 = _y1;
                x0 = _x0;
                y0 = _y0;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            /// <summary>
            /// The comparison is exact: (0,1,0,1) equals only another Position with those same four
            /// doubles. An argument that is null or not a Position makes the unboxing cast throw,
            /// and the catch turns that into false.
            /// </summary>
            public override bool Equals(object obj)
            {
                try
                {
                    Position pos = (Position)obj;
                    if (pos.x1 == x1 && pos.x0 == x0 && pos.y1 == y1 && pos.y0 == y0)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Docking settings for one window: the target, margins, alignment flags and optional
        /// fractional sizes. UpdatePositionAndSize turns these into _left, _top, _width and
        /// _height, and SetToWindow writes them to the window. The Loaded and IsVisibleChanged
        /// handlers, when attached, rewrite the stored geometry without recomputing it.
        /// </summary>
        public class DockedWindow : IDisposable, INotifyPropertyChanged
        {
            #region Public Fields

            public bool NeedRepositioning = true;
            /// <summary>
            /// Margins around the window. Which side matters depends on the alignment: a plain Left
            /// alignment uses Offset.Left as the distance from the dock area's left edge, while
            /// Outside|Top uses Offset.Bottom as the gap between this window's bottom and the
            /// target's top.
            /// </summary>
            public Thickness Offset;
            /// <summary>
            /// The fraction of the available width. A value of 1 means the full width minus the
            /// left and right offsets; null derives the width from the dock target in
            /// RescaleWindow.
            /// </summary>
            public double? PercentWidth;
            public double? PercentHeight;


            #endregion

            #region Constructors
            /// <summary>
            /// Window must be assigned before the handler methods run, because they all work on
            /// Window. The target handlers are attached by DockToWindow before the entry is added
            /// to DockedWindows, so those handlers find this entry only after
            /// ConfigureAsDockedWindow adds it.
            /// </summary>
            public DockedWindow(Window _w, Window _dockTo, Thickness _offset, WindowAlignment _windowPosition, double? _percentWidth, double? _percentHeight, bool _moveable, bool forceAbsoluteMargins)
            {
                this.Window = _w;
                this.Offset = _offset;
                this.DockToWindow(_dockTo);

                this.AddHandlers();
                this.RemoveHandlers();

                this.PercentWidth = _percentWidth;
                this.PercentHeight = _percentHeight;
                this.WindowPosition = _windowPosition;
                // The IsMoveable setter acts at once: it hooks or unhooks the HWND if one exists,
                // and otherwise defers the work to SourceInitialized.
                this.IsMoveable = _moveable;
                this.ForceAbsoluteMargins = forceAbsoluteMargins;
                // Closed is removed before it is added, so this instance's handler is attached at
                // most once.
                _w.Closed -= WindowInstance_Closed;
                _w.Closed += WindowInstance_Closed;
                // Applies the stored moveability again once the HWND exists, since a hook can only
                // be installed on a created handle.
                _w.SourceInitialized += Window_SourceInitialized;
            }
            /// <summary>
            /// Detaches the per-window handlers of this entry. StopDockForWindow calls it before
            /// Dispose so that a stopped entry no longer reacts to the window's events.
            /// </summary>
            internal void RemoveHandlers()
            {
                Window.Loaded -= Window_Loaded;
                Window.IsVisibleChanged -= Window_IsVisibleChanged;
                Window.SourceInitialized -= Window_SourceInitialized;
            }

            /// <summary>
            /// Reapplies the stored geometry each time visibility toggles, without computing new
            /// values.
            /// </summary>
            private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                this.SetToWindow();
            }

            private void Window_Loaded(object sender, RoutedEventArgs e)
            {
                this.SetToWindow();
            }

            private void AddHandlers()
            {
                Window.Loaded += Window_Loaded;
                Window.IsVisibleChanged += Window_IsVisibleChanged;
            }
            /// <summary>
            /// A closed window is never redocked, so its settings are not kept in
            /// SavedDockedWindows, whether Dispose saved them just now or an earlier undock did.
            /// </summary>
            private void WindowInstance_Closed(object sender, EventArgs e)
            {
                this.Dispose();
                WindowHelper.SavedDockedWindows.Remove(this);
            }
            #endregion
            #region Public Properties
            /// <summary>
            /// The window being positioned. It is set once, in the constructor.
            /// </summary>
            public Window Window { get; private set; }
            /// <summary>
            /// The window whose bounds the placement uses. When it is null, placement falls back to
            /// the owner's content bounds, or to a screen when there is no owner. Change it only
            /// through DockToWindow, which moves the static handlers to the new target.
            /// </summary>
            public Window DockTo { get; private set; }
            /// <summary>
            /// The target that undockWindow clears from DockTo, kept for redockWindow.
            /// </summary>
            internal Window UndockedFrom;
            /// <summary>
            /// Alignment flags. ConfigureAsDockedWindow rejects values that combine Left with Right
            /// or Top with Bottom.
            /// </summary>
            public WindowAlignment WindowPosition;
            private bool _isMoveable;

            /// <summary>
            /// Setting this applies the change at once: the move-blocking hook is added or removed
            /// on the window's HWND. If the handle does not exist yet, Window_SourceInitialized applies
            /// it once the handle is made.
            /// </summary>
            public bool IsMoveable
            {
                get
                {
                    return _isMoveable;
                }
                set
                {
                    _isMoveable = value;
                    if (_isMoveable)
                    {
                        var hwnd = new WindowInteropHelper(Window).Handle;
                        WindowHelper.SetWindowMoveable(Window);
                    }
                    else
                    {
                        WindowHelper.SetWindowNotMoveable(Window);
                    }
                }
            }
            public bool ForceAbsoluteMargins { get; private set; }

            /// <summary>
            /// Runs once the HWND exists and installs or removes the move-blocking hook to match
            /// _isMoveable.
            /// </summary>
            private void Window_SourceInitialized(object sender, EventArgs e)
            {
                if (_isMoveable)
                {
                    WindowHelper.SetWindowMoveable((Window));
                }
                else
                {
                    WindowHelper.SetWindowNotMoveable((Window));
                }
            }



            /// <summary>
            /// The results of GetNewPosition, exposed read-only. _width and _height come from
            /// RescaleWindow and may be NaN, which means no size is imposed on that axis.
            /// </summary>
            private double _left;
            public double Left
            {
                get
                {
                    return _left;
                }
            }

            private double _top;
            public double Top
            {
                get
                {
                    return _top;
                }
            }
            private double _width;
            public double Width
            {
                get
                {
                    return _width;
                }
            }
            private double _height;
            public double Height
            {
                get
                {
                    return _height;
                }
            }
            /// <summary>
            /// The last desired size that was measured. ComputeWindowHeight, ComputeWindowWidth and
            /// DockedWindow_SizeChanged write these fields. GetNewPosition falls back to them when
            /// _width or _height is zero or NaN.
            /// </summary>
            public double previouswidth = 0;
            public double previousheight = 0;

            #endregion

            #region Public Methods


            /// <summary>
            /// Moves the four static target handlers from the old target to w. With w null it only
            /// detaches them. The handlers look up DockedWindows by sender, so they need no
            /// per-instance state.
            /// </summary>
            public void DockToWindow(Window w)
            {
                if (DockTo != null)
                {
                    DockTo.Closed -= WindowHelper.DockTo_Closed;
                    DockTo.LocationChanged -= WindowHelper.DockTo_LocationChanged;
                    DockTo.IsVisibleChanged -= WindowHelper.DockTo_IsVisibleChanged;
                    DockTo.SizeChanged -= WindowHelper.DockTo_SizeChanged;
                }
                DockTo = w;
                if (w != null)
                {
                    DockTo.Closed += WindowHelper.DockTo_Closed;
                    DockTo.LocationChanged += WindowHelper.DockTo_LocationChanged;
                    DockTo.IsVisibleChanged += WindowHelper.DockTo_IsVisibleChanged;
                    DockTo.SizeChanged += WindowHelper.DockTo_SizeChanged;
                }

            }


            private SizeToContent _sizetocontent;
            /// <summary>
            /// Mirrors the window's SizeToContent. The window is written only when the value
            /// actually changes and Window is not null.
            /// </summary>
            public SizeToContent SizeToContent
            {
                get
                {
                    return _sizetocontent;
                }
                set
                {
                    if (_sizetocontent != value && Window != null)
                    {
                        Window.SizeToContent = value;
                    }
                    _sizetocontent = value;
                }
            }


            /// <summary>
            /// Computes the available space, then the size, then the position, and only after that
            /// writes them to the window. The space is the owner's content bounds. Without an owner
            /// it is the bounds of the screen that holds the main window's client origin, or the
            /// primary screen size at (0,0) when that lookup fails.
            /// </summary>
            public void UpdatePositionAndSize()
            {

                var _bounds = new Bounds(0, 0, 0, 0);
                if (Window.Owner != null)
                {
                    _bounds = Window.Owner.GetContentBounds();
                }
                else
                {
                    // The screen is looked up from the application's main window, not from Window.
                    var screen = WindowHelper.CurrentScreen(System.Windows.Application.Current.MainWindow);
                    if (screen == null)
                    {
                        _bounds = new Bounds(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
                    }
                    else
                    {
                        _bounds = new Bounds(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
                    }
                }
                System.Windows.Size? new_size = RescaleWindow(Window, DockTo, Offset, PercentWidth, PercentHeight, _bounds);

                // A null size leaves the stored geometry and the window untouched. RescaleWindow
                // returns null when it is given a null window.
                if (new_size == null)
                {
                    return;
                }
                _height = new_size.Value.Height;
                _width = new_size.Value.Width;

                // GetNewPosition has to run after _width and _height are stored, because the
                // right, bottom and centered cases subtract the window size.
                GetNewPosition();
                this.SetToWindow();
            }

            /// <summary>
            /// Measuring with infinite space yields the window's natural size. Both previous fields
            /// are updated as a side effect, and only the height is returned.
            /// </summary>
            private double ComputeWindowHeight()
            {

                Window.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                previousheight = Window.DesiredSize.Height;
                previouswidth = Window.DesiredSize.Width;

                return previousheight;
            }

            private double ComputeWindowWidth()
            {
                Window.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                previousheight = Window.DesiredSize.Height;
                previouswidth = Window.DesiredSize.Width;
                return previouswidth;
            }

            /// <summary>
            /// Returns the window's desired size. When that size is 0x0 it falls back to the
            /// content's desired size plus the window padding, and for a ZZWindow that shows its
            /// title bar with a known TitleBarHeight, that height as well. Example: content
            /// 200x100, padding 5 on each side and a title bar of 30 give 210x140.
            /// </summary>
            private void ComputeWindowSize(out double width, out double height)
            {
                Window.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                width = Window.DesiredSize.Width;
                height = Window.DesiredSize.Height;
                if (Window.DesiredSize == new System.Windows.Size())
                {
                    var content = (Window.Content as UIElement);
                    // If the content is not a UIElement, the outputs keep the window's zero
                    // desired size.
                    if (content == null) return;
                    if (!content.IsMeasureValid)
                    {
                        content.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                    }
                    width = content.DesiredSize.Width;
                    height = content.DesiredSize.Height;

                    width += Window.Padding.Left + Window.Padding.Right;
                    height += Window.Padding.Top + Window.Padding.Bottom;

                    if ((Window) is ZZWindow)
                    {
                        var _w = Window as ZZWindow;
                        if (_w.ShowTitleBar)
                        {
                            if (_w.TitleBarHeight != null)
                            {
                                height += _w.TitleBarHeight.Value;
                            }
                        }
                    }
                }


            }


            /// <summary>
            /// Counts set bits by clearing the lowest one on each pass: 0b1010 becomes 0b1000, then
            /// 0, so the result is 2. GetNewPosition uses it to tell a single side flag from a
            /// combination.
            /// </summary>
            private static int CountBits(uint value)
            {
                int count = 0;

                while (value != 0)
                {
                    count++;
                    value &= value - 1;
                }

                return count;
            }

            #endregion

            #region Private Methods

            private bool isZeroOrNaN(double d)
            {
                return d.Equals(0) || Double.IsNaN(d);
            }
            /// <summary>
            /// Picks a dock area and an owner area, fills in a missing window size by measuring,
            /// then derives left and top from the alignment flags. The result is stored in _left
            /// and _top; the window itself is not touched here.
            /// </summary>
            private void GetNewPosition()
            {

                var _w = Window;
                var screen = WindowHelper.CurrentScreen(System.Windows.Application.Current.MainWindow);
                #region Get Ratio of Owner to screen
                if (screen != null && Window.Owner != null)
                {
                    var bound = Window.Owner.GetContentBounds();
                    var Wratio = bound.Width / screen.Bounds.Width;
                    var hratio = bound.Height / screen.Bounds.Height;
                }
                #endregion
                Thickness _offset;

                if (ForceAbsoluteMargins || (DockTo == Window.Owner) && WindowPosition.HasFlag(WindowAlignment.Outside))
                {
                    _offset = Offset;
                }
                else
                {
                    _offset = Offset;
                }
                var position = WindowPosition;
                var result = new Point();

                Bounds dock_bounds = new Bounds();
                Bounds owner_bounds = new Bounds();

                // With a target, owner_bounds is the target's outer bounds. dock_bounds is the
                // same rectangle for a ZZWindow and the target's content bounds for other windows.
                // Without a target, the owner's content and outer bounds are used, and without an
                // owner both come from the main window's screen or the primary screen.
                if (DockTo != null)
                {

                    owner_bounds = DockTo.GetBounds();
                    if (DockTo is ZZWindow)
                    {
                        dock_bounds = owner_bounds;
                    }
                    else
                    {

                        dock_bounds = DockTo.GetContentBounds();
                    }
                }
                else if (Window.Owner != null)
                {

                    dock_bounds = Window.Owner.GetContentBounds();
                    owner_bounds = Window.Owner.GetBounds();
                }
                else
                {
                    if (screen == null)
                    {
                        dock_bounds = new Bounds(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
                        owner_bounds = dock_bounds;
                    }
                    else
                    {
                        dock_bounds = new Bounds(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
                        owner_bounds = dock_bounds;
                    }

                }
                // Left and top start at 0 and are only added to. An axis that no branch below
                // handles stays at 0, which is an absolute screen coordinate. For example,
                // Outside|Bottom with no target leaves top at 0.
                double left = 0;
                double top = 0;
                // Each size is the stored value, else the last measured one. Only what is still
                // zero or NaN after that is measured.
                double _height_buffer = isZeroOrNaN(_height) ? previousheight : _height;
                double _width_buffer = isZeroOrNaN(_width) ? previouswidth : _width;
                // If both sizes are missing, one measurement supplies both. Otherwise only the
                // missing axis is measured, and the other output goes into a discarded local.
                if (isZeroOrNaN(_width) && isZeroOrNaN(_height))
                {

                    ComputeWindowSize(out _width_buffer, out _height_buffer);
                }
                else
                {
                    if (isZeroOrNaN(_height_buffer))
                    {
                        double width;
                        ComputeWindowSize(out width, out _height_buffer);
                    }
                    if (isZeroOrNaN(_width_buffer))
                    {
                        double height;
                        ComputeWindowSize(out _width_buffer, out height);
                    }
                }
                #region Outside
                // Outside places the window beyond the edge of the dock area instead of inside it.
                if (position.HasFlag(WindowAlignment.Outside))
                {
                    // Exactly one side flag besides Outside: the window touches that side of the
                    // target and aligns its other coordinate with the owner area's edge. Example
                    // for Outside|Top: dock top 100, Offset.Bottom 5 and height 50 give top 45,
                    // and left equals owner_bounds.Left.
                    if (CountBits((uint)position & ~(uint)WindowAlignment.Outside) == 1)
                    {
                        if (position == (WindowAlignment.Outside | WindowAlignment.Top))
                        {
                            top += dock_bounds.Top - _offset.Bottom - _height_buffer;
                            left += owner_bounds.Left;
                        }
                        else if (position == (WindowAlignment.Outside | WindowAlignment.Bottom))
                        {
                            if (DockTo != null)
                            {
                                // The bottom case uses the target's ActualHeight rather than
                                // dock_bounds.Height, so it only applies when there is a target;
                                // without one, top stays 0.
                                top += dock_bounds.Top + DockTo.ActualHeight + _offset.Top;
                            }
                            left += owner_bounds.Left;
                        }
                        else if (position == (WindowAlignment.Outside | WindowAlignment.Left))
                        {
                            left += dock_bounds.Left - _offset.Right - _width_buffer;
                            top += owner_bounds.Top;
                        }
                        else if (position == (WindowAlignment.Outside | WindowAlignment.Right))
                        {
                            if (DockTo != null)
                            {
                                left += dock_bounds.Left + DockTo.ActualWidth + _offset.Left;
                            }
                            top += owner_bounds.Top;
                        }
                    }
                    else
                    {
                        // Zero or several side flags: each axis is handled separately.
                        // Outside|Left|Top puts the window diagonally above and left of the area;
                        // an axis with no side flag is centered only when Center is set, and
                        // Outside alone places nothing.
                        if (position.HasFlag(WindowAlignment.Left))
                        {
                            if (!position.HasFlag(WindowAlignment.Right))
                            {
                                left += dock_bounds.Left - _offset.Right - _width_buffer;
                            }
                        }
                        else
                        {
                            if (position.HasFlag(WindowAlignment.Right))
                            {
                                if (DockTo != null)
                                {
                                    left += dock_bounds.Left + DockTo.ActualWidth + _offset.Left;
                                }
                            }
                            else
                            {
                                if (position.HasFlag(WindowAlignment.Center))
                                {
                                    // Centered on the dock area: dock left 0, width 800, window
                                    // width 200 and zero offsets give left 300.
                                    left += dock_bounds.Left + _offset.Left - _offset.Right + (dock_bounds.Width - _width_buffer) / 2;
                                }
                            }
                        }
                        if (position.HasFlag(WindowAlignment.Top))
                        {
                            if (!position.HasFlag(WindowAlignment.Bottom))
                            {
                                top += dock_bounds.Top - _offset.Bottom - _height_buffer;
                            }
                        }
                        else
                        {
                            if (position.HasFlag(WindowAlignment.Bottom))
                            {
                                if (DockTo != null)
                                {
                                    top += dock_bounds.Top + DockTo.ActualHeight + _offset.Top;
                                }
                            }
                            else
                            {
                                if (position.HasFlag(WindowAlignment.Center))
                                {
                                    top += dock_bounds.Top + _offset.Top - _offset.Bottom + (dock_bounds.Height - _height_buffer) / 2;
                                }
                            }
                        }
                    }
                }
                #region Center
                else if (position.HasFlag(WindowAlignment.Center))
                {
                    if (position.HasFlag(WindowAlignment.Left))
                    {
                        if (!position.HasFlag(WindowAlignment.Right))
                        {
                            left += dock_bounds.Left + _offset.Left;
                        }
                        else
                        {
                            // Left together with Right centers the window horizontally, although
                            // ConfigureAsDockedWindow does not let this combination through.
                            left += dock_bounds.Left + _offset.Left + (dock_bounds.Width - _width_buffer) / 2 - _offset.Right;
                        }
                    }
                    else
                    {
                        if (position.HasFlag(WindowAlignment.Right))
                        {
                            // Pinned to the right edge: dock left 0, width 800, window width 200
                            // and Offset.Right 10 give left 590.
                            left += dock_bounds.Left + dock_bounds.Width - _width_buffer - _offset.Right;
                        }
                        else
                        {
                            left += dock_bounds.Left + _offset.Left - _offset.Right + (dock_bounds.Width - _width_buffer) / 2;
                        }
                    }
                    if (position.HasFlag(WindowAlignment.Top))
                    {
                        if (!position.HasFlag(WindowAlignment.Bottom))
                        {
                            top += dock_bounds.Top + _offset.Top;
                        }
                        else
                        {
                            // ComputeWindowHeight measures only the window itself, without the
                            // content fallback that ComputeWindowSize has.
                            if ((_height_buffer).Equals(0) || Double.IsNaN(_height_buffer))
                            {
                                _height_buffer = ComputeWindowHeight();
                            }
                            top += dock_bounds.Top + _offset.Top - _offset.Bottom + (dock_bounds.Height - _height_buffer) / 2;
                        }
                    }
                    else
                    {
                        if (position.HasFlag(WindowAlignment.Bottom))
                        {
                            if ((_height_buffer).Equals(0) || Double.IsNaN(_height_buffer))
                            {
                                _height_buffer = ComputeWindowHeight();
                            }
                            top += dock_bounds.Top + dock_bounds.Height - _height_buffer - _offset.Bottom;
                        }
                        else
                        {
                            if ((_height_buffer).Equals(0) || Double.IsNaN(_height_buffer))
                            {
                                _height_buffer = ComputeWindowHeight();
                            }
                            // Centered vertically: dock top 0, height 600 and window height 100
                            // with zero offsets give top 250.
                            top += dock_bounds.Top + _offset.Top - _offset.Bottom + (dock_bounds.Height - _height_buffer) / 2;
                        }
                    }
                }
                #endregion
                else
                {
                    // Neither Outside nor Center: the side flags pin the window inside the dock
                    // area. An axis without a side flag keeps 0 as an absolute screen coordinate,
                    // not relative to the dock area.
                    if (position.HasFlag(WindowAlignment.Left))
                    {
                        if (!position.HasFlag(WindowAlignment.Right))
                        {
                            left += dock_bounds.Left + _offset.Left;
                        }
                    }
                    else
                    {
                        if (position.HasFlag(WindowAlignment.Right))
                        {
                            left += dock_bounds.Left + dock_bounds.Width - _width_buffer - _offset.Right;
                        }
                    }
                    if (position.HasFlag(WindowAlignment.Top))
                    {
                        if (!position.HasFlag(WindowAlignment.Bottom))
                        {
                            top += dock_bounds.Top + _offset.Top;
                        }
                    }
                    else
                    {
                        if (position.HasFlag(WindowAlignment.Bottom))
                        {
                            // Example for Right|Bottom: dock area (0,0,800,600), window 200x100
                            // and offsets of 10 give left 590 and top 490.
                            top += dock_bounds.Top + dock_bounds.Height - _height_buffer - _offset.Bottom;
                        }
                    }
                }
                #endregion
                _left = left;
                _top = top;
            }


            /// <summary>
            /// Writes a size only on axes that the window's SizeToContent does not control, and
            /// skips NaN, so a NaN from RescaleWindow leaves the window's own size on that axis.
            /// Left and Top are written only when they differ from the current values, which avoids
            /// raising location events for nothing.
            /// </summary>
            private void SetToWindow()
            {
                var _w = Window;
                if (_w.SizeToContent != SizeToContent.Height && _w.SizeToContent != SizeToContent.WidthAndHeight)
                {
                    if (!double.IsNaN(_height)) _w.Height = _height;
                }
                if (_w.SizeToContent != SizeToContent.Width && _w.SizeToContent != SizeToContent.WidthAndHeight)
                {
                    if (!double.IsNaN(_width)) _w.Width = _width;
                }
                // double.Equals treats NaN as equal to NaN, unlike the equality operator, so this
                // test does keep NaN out of Left.
                if (_left != _w.Left && !(_left.Equals(double.NaN)))
                {
                    _w.Left = _left;
                }
                if (_top != _w.Top && !(_top.Equals(double.NaN)))
                {
                    _w.Top = _top;
                }

            }
            #endregion
            #region EventRaising
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion
            #region IDisposable Support
            private bool disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

            /// <summary>
            /// When this is reached through StopDockForWindow, the entry has already been removed
            /// from DockedWindows, so undockWindow saves nothing for docking. Calling Dispose
            /// directly on a registered entry saves it to SavedDockedWindows and unregisters it.
            /// Either way the target handlers are detached afterwards.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        WindowHelper.undockWindow(Window);
                        this.DockToWindow(null);
                    }

                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }
            #endregion
        }
        /// <summary>
        /// One window stacked from a corner of its owner's content area. The window is placed in
        /// the first column where it fits below its predecessors, and further columns start beyond
        /// the widest window of each earlier column. The new_* fields hold the computed geometry
        /// until setToWindow writes it.
        /// </summary>
        public class FloatingWindow
        {
            #region Fields

            public Window Window;
            /// <summary>
            /// X is the gap between columns and from the owner's side edge; Y is the gap between
            /// stacked windows and from the top or bottom edge. RescaleWindow also receives this as
            /// a Thickness, with X on the left and right and Y on the top and bottom.
            /// </summary>
            public Point OffsetToNeighbours;
            /// <summary>
            /// Fractions of the owner's content size. A proportion of 0 makes RescaleWindow return
            /// NaN on that axis, and SetSizeToContent gives that axis to SizeToContent.
            /// </summary>
            public double ProportionToOwnerHorizontally;
            public double ProportionToOwnerVertically;
            public double new_height;
            public double new_width;
            public double new_left;
            public double new_top;
            /// <summary>
            /// The column, counted from the corner, that the window sits in. FindRowForWindow
            /// assigns it, and each higher value moves the window one column width further from the
            /// corner.
            /// </summary>
            public short Row;
            /// <summary>
            /// Sort key for the floating lists. ConfigureAsFloatingWindow assigns the largest
            /// existing Index plus one, and redockWindow restores a saved value.
            /// </summary>
            public int Index;
            public WindowFloating FloatDirection;
            private bool _isMoveable;
            #endregion
            #region Constructors
            /// <summary>
            /// IsMoveable is assigned before FloatDirection and installs or removes the hook at
            /// once when an HWND already exists.
            /// </summary>
            public FloatingWindow(Window _w, Point _offsetToNeighbours, WindowFloating _floatDirection, double _proportionToOwnerHorizontally, double _proportionToOwnerVertically, bool _moveable)
            {
                Window = _w;
                OffsetToNeighbours = _offsetToNeighbours;
                ProportionToOwnerHorizontally = _proportionToOwnerHorizontally;
                ProportionToOwnerVertically = _proportionToOwnerVertically;
                IsMoveable = _moveable;
                FloatDirection = _floatDirection;
                _w.SourceInitialized += Window_SourceInitialized;
            }

            public bool IsMoveable
            {
                get
                {
                    return _isMoveable;
                }
                set
                {
                    _isMoveable = value;
                    if (_isMoveable)
                    {
                        var hwnd = new WindowInteropHelper(Window).Handle;
                        WindowHelper.SetWindowMoveable(Window);
                    }
                    else
                    {
                        WindowHelper.SetWindowNotMoveable(Window);
                    }
                }
            }

            /// <summary>
            /// Applies the stored moveability once the HWND exists.
            /// </summary>
            private void Window_SourceInitialized(object sender, EventArgs e)
            {
                if (_isMoveable)
                {

                    WindowHelper.SetWindowMoveable((Window));
                }
                else
                {
                    WindowHelper.SetWindowNotMoveable((Window));
                }
            }
            private SizeToContent _sizetocontent;
            /// <summary>
            /// Mirrors the window's SizeToContent. The window is written only when the value
            /// actually changes.
            /// </summary>
            public SizeToContent SizeToContent
            {
                get
                {
                    return _sizetocontent;
                }
                set
                {
                    if (_sizetocontent != value && Window != null)
                    {
                        Window.SizeToContent = value;
                    }
                    _sizetocontent = value;
                }
            }
            #endregion

            #region Private Methods

            /// <summary>
            /// Returns the live static list for this direction: LeftTop_Windows for Top_Left and
            /// RightBottom_Windows for any other value. Callers add and remove entries through it
            /// directly.
            /// </summary>
            public List<FloatingWindow> GetList()
            {
                if (FloatDirection == WindowFloating.Top_Left)
                {
                    return LeftTop_Windows;
                }
                else
                {
                    return RightBottom_Windows;
                }
            }
            /// <summary>
            /// Requires Window.Owner, whose content bounds are the available space. It computes the
            /// size, the column and the position but does not write them; that happens in
            /// setToWindow, which UpdateAllFloatingWindows runs only after every entry has been
            /// updated.
            /// </summary>
            public void UpdatePositionAndSize()
            {
                var _bounds = Window.Owner.GetContentBounds();

                System.Windows.Size? new_size = RescaleWindow(Window, null, new Thickness(OffsetToNeighbours.X, OffsetToNeighbours.Y, OffsetToNeighbours.X, OffsetToNeighbours.Y), this.ProportionToOwnerHorizontally, this.ProportionToOwnerVertically, Window.Owner.GetContentBounds());
                if (new_size == null)
                {
                    return;
                }
                new_height = new_size.Value.Height;
                new_width = new_size.Value.Width;
                // Row must be set before positioning, because PositionWindowAccordingToRow reads
                // it.
                var _row = FindRowForWindow(GetList(), _bounds);
                Row = _row;
                PositionWindowAccordingToRow(_bounds);
            }

            /// <summary>
            /// Starts at the owner's top-left corner, or for Bottom_Right at its bottom-right minus
            /// this window's size. From there it moves away by the widths of all earlier columns
            /// and by the heights of same-owner predecessors in this column. Example for Top_Left:
            /// owner at (100,50), offsets (10,5), earlier column 200 wide and one predecessor 80
            /// high give x = 100+210+10 = 320 and y = 50+85+5 = 140.
            /// </summary>
            private void PositionWindowAccordingToRow(Bounds owner_bounds)
            {
                double x_offset = 0;
                double y_offset = 0;
                List<FloatingWindow> windows = new List<FloatingWindow>();
                if (FloatDirection == WindowFloating.Top_Left)
                {
                    windows = LeftTop_Windows;
                    x_offset = owner_bounds.Left;
                    y_offset = owner_bounds.Top;
                }
                else if (FloatDirection == WindowFloating.Bottom_Right)
                {
                    windows = RightBottom_Windows;
                    x_offset = owner_bounds.Left + owner_bounds.Width - new_width;
                    y_offset = owner_bounds.Top + owner_bounds.Height - new_height;
                }
                double width = 0;
                double stacked_height = 0;

                // Each earlier column contributes its widest window plus the X gap.
                for (short i = 0; i < Row; i++)
                {
                    width += FindHighestWidthInRow(windows, i);
                }
                // Only windows that come before this one in list order, and that share its owner,
                // are stacked above it.
                windows.Where(x => x.Row == Row).ToList().ForEach(fw =>
                {
                    if (windows.IndexOf(this) > windows.IndexOf(fw) && fw.Window.Owner == this.Window.Owner)
                        stacked_height += fw.new_height + fw.OffsetToNeighbours.Y;

                }
                );
                if (FloatDirection == WindowFloating.Top_Left)
                {
                    x_offset += width + OffsetToNeighbours.X;
                    y_offset += stacked_height + OffsetToNeighbours.Y;
                }
                else if (FloatDirection == WindowFloating.Bottom_Right)
                {
                    x_offset -= (width + OffsetToNeighbours.X);
                    y_offset -= (stacked_height + OffsetToNeighbours.Y);
                }
                new_top = y_offset;
                new_left = x_offset;

            }

            /// <summary>
            /// The widest new_width plus X gap among windows in that column that share this
            /// window's owner, or 0 when the column holds none of them.
            /// </summary>
            private double FindHighestWidthInRow(List<FloatingWindow> list, short row)
            {
                var highestWidth = 0.0;
                list.Where(x => x.Row == row).ToList().ForEach(
                    fw =>
                    {
                        if (fw.new_width + fw.OffsetToNeighbours.X > highestWidth && fw.Window.Owner == this.Window.Owner)
                            highestWidth = fw.new_width + fw.OffsetToNeighbours.X;

                    }
                );
                return highestWidth;
            }

            /// <summary>
            /// Returns the first column where the height left after this window's same-owner
            /// predecessors still fits new_height plus a margin. The margin is twice Y, or Y alone
            /// when ProportionToOwnerVertically is positive. If no column fits, a new column after
            /// the last is used. Example: owner height 600, Y 10, predecessors of 300 and 200 in
            /// column 0 leave 80, which is less than 20+100, so the result is 1.
            /// </summary>
            private short FindRowForWindow(List<FloatingWindow> _list, Bounds owner_bounds)
            {

                double pHeight = owner_bounds.Height;
                double availableHeight = 0;
                // This window is excluded and only windows with the same owner count, so windows
                // of different owners never share columns.
                List<FloatingWindow> list = _list.Where(x => x.Window.Owner == Window.Owner && x != this).ToList();
                var last_row = (short)-1;
                if (list.Count > 0)
                {
                    last_row = list.Max(x => x.Row);
                }
                // Only entries earlier than this one in the full list reduce the space, so list
                // order, which follows Index, decides who fills a column first.
                var this_index = _list.IndexOf(this);
                for (short i = 0; i <= last_row; i++)
                {
                    availableHeight = pHeight;
                    list.Where(x => x.Row == i && (_list.IndexOf(x) < this_index)).ToList().ForEach(fw => availableHeight -= fw.new_height + fw.OffsetToNeighbours.Y);
                    double needed_height = 2 * OffsetToNeighbours.Y;

                    if (ProportionToOwnerVertically > 0)
                        needed_height /= 2;
                    if (availableHeight >= needed_height + new_height)
                    {
                        return i;
                    }

                }
                return (short)(last_row + 1);

            }

            #endregion

            /// <summary>
            /// Writes size only on axes that SizeToContent does not control, then sets Left and Top
            /// without any check. With the settings ConfigureAsFloatingWindow applies, an axis
            /// whose proportion is 0 is under SizeToContent, so the NaN that RescaleWindow produces
            /// for it is not written.
            /// </summary>
            internal void setToWindow()
            {
                switch (Window.SizeToContent)
                {
                    case SizeToContent.WidthAndHeight:
                        break;
                    case SizeToContent.Width:
                        Window.Height = new_height;
                        break;
                    case SizeToContent.Height:
                        Window.Width = new_width;
                        break;
                    case SizeToContent.Manual:
                        Window.Height = new_height;
                        Window.Width = new_width;
                        break;
                }
                Window.Left = new_left;
                Window.Top = new_top;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Win32 message and command values: a system-menu command message and its move command.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MOVE = 0xF010;

        /// <summary>
        /// Returns the screen that contains the window's client origin, with the coordinates
        /// truncated to int. If PointToScreen throws, for example because the window has no
        /// presentation source yet, the result is null.
        /// </summary>
        public static Screen CurrentScreen(this Window window)
        {
            Point screenPoint = new Point();
            try
            {
                screenPoint = window.PointToScreen(new Point(0, 0));
            }
            catch (Exception)
            {
                //catch if error is thrown because page isnt loaded
                return null;
            }
            return Screen.FromPoint(new System.Drawing.Point((int)screenPoint.X, (int)screenPoint.Y));
        }

        /// <summary>
        /// Returns the owner's owned windows that are of type T. A null owner gives null, not an
        /// empty list.
        /// </summary>
        public static List<T> GetOpenWindowsOfType<T>(Window Owner)
        {
            if (Owner == null) return null;
            return (from Window window in Owner.OwnedWindows
                    where window is T
                    select window).OfType<T>().ToList();
        }
        /// <summary>
        /// Hides every visible owned window except those in dontHide and records whether each was
        /// modal, so that ShowHiddenWindows can restore it with Show or ShowDialog. Windows that
        /// were already hidden are not recorded, and a null owner gives null.
        /// </summary>
        public static Dictionary<Window, bool> HideAllOtherWindows(Window owner, params Window[] dontHide)
        {
            if (owner == null)
            {
                return null;
            }
            Dictionary<Window, bool> hidden = new Dictionary<Window, bool>();
            foreach (Window ow in owner.OwnedWindows)
            {
                if (dontHide.Contains(ow))
                    continue;
                if (ow.IsVisible)
                {
                    // The modal state must be read before Hide.
                    bool wasModal = ow.IsModal();
                    ow.Hide();
                    hidden.Add(ow, wasModal);
                }
            }
            return hidden;
        }
        /// <summary>
        /// Reads Window's non-public IsDisposed property through reflection. When it exists and
        /// holds a bool, its negation is the answer and the checks below are skipped. Otherwise a
        /// ZZWindow that is closed or collapsed, or any other collapsed window, cannot be shown.
        /// </summary>
        public static bool VerifyWindowCanShow(Window w)
        {
            if (w == null) return false;

            PropertyInfo pi = typeof(Window).GetProperty("IsDisposed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (pi != null)
            {
                var val = pi.GetValue(w);
                if (val is bool)
                {
                    return !(bool)val;
                }
            }

            var _w = w as ZZWindow;
            if (_w != null)
            {
                if (_w.IsClosed || _w.Visibility == Visibility.Collapsed)
                {
                    return false;
                }
            }
            else
            {
                if (w.Visibility == Visibility.Collapsed)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Shows non-modal windows right away and collects modal ones, then opens each of those
        /// with ShowDialog. Each ShowDialog blocks until its dialog closes, so the dialogs appear
        /// one after another. The count includes queued modal windows even if their ShowDialog
        /// throws later; all exceptions are swallowed.
        /// </summary>
        public static int ShowHiddenWindows(Dictionary<Window, bool> hiddenWindows)
        {
            if (hiddenWindows == null)
            {
                return 0;
            }
            var shownCount = 0;
            List<Window> modal = new List<Window>();
            foreach (KeyValuePair<Window, bool> item in hiddenWindows)
            {
                var w = item.Key;
                var wasModal = item.Value;
                if (!VerifyWindowCanShow(w))
                    continue;
                try
                {
                    if (wasModal)
                    {
                        modal.Add(w);
                    }
                    else
                    {
                        w.Show();
                    }
                    shownCount++;
                }
                catch (Exception)
                {
                    continue;
                }
            }
            foreach (var item in modal)
            {
                try
                {
                    item.ShowDialog();
                }
                catch
                {
                    continue;
                }
            }
            return shownCount;
        }

        /// <summary>
        /// Creates a black, borderless, semi-transparent ZZWindow owned by showAbove and keeps it
        /// over that window's bounds through an OverlayWindow. The overlay closes together with
        /// showAbove, which itself stays visible.
        /// </summary>
        public static ZZWindow ShowHalfTransparentWnd(Window showAbove, double opacity = 0.5)
        {
            ZZWindow halfTransparentWindow = new ZZWindow
            {
                ShowTitleBar = false,
                ShowInTaskbar = false,
                Owner = showAbove,
                ResizeMode = ResizeMode.NoResize,
                IsResizable = false,
                PreventClosing = true,
                Background = Brushes.Black,
                Opacity = opacity,
                AllowsTransparency = true,
                ShowActivated = true
            };
            // The instance is not stored here; its start method adds it to _overLayWindows, where
            // getOverlayWindow can find it.
            new OverlayWindow(halfTransparentWindow, showAbove, true, false);
            halfTransparentWindow.Show();
            return halfTransparentWindow;
        }
        /// <summary>
        /// Blocks moving the window by hooking WM_SYSCOMMAND. Removing the hook before adding it
        /// keeps it from being attached twice. A zero handle means no HWND yet; then, as after an
        /// exception, the work is deferred to SourceInitialized.
        /// </summary>
        public static void SetWindowNotMoveable(Window w)
        {
            try
            {
                var hwnd = new WindowInteropHelper(w).Handle;
                if (hwnd == IntPtr.Zero)
                {
                    w.SourceInitialized -= W_SourceInitialized;
                    w.SourceInitialized += W_SourceInitialized;
                    return;
                }

                HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
                hwndSource.RemoveHook(WndProc);
                hwndSource.AddHook(WndProc);
            }
            catch (Exception)
            {
                w.SourceInitialized += W_SourceInitialized;
            }
        }

        /// <summary>
        /// Repeats the hook attempt now that the window has a handle.
        /// </summary>
        private static void W_SourceInitialized(object sender, EventArgs e)
        {
            SetWindowNotMoveable(sender as Window);
        }

        /// <summary>
        /// Also drops a deferred SetWindowNotMoveable that waits for the handle.
        /// </summary>
        public static void SetWindowMoveable(Window w)
        {
            try
            {
                w.SourceInitialized -= W_SourceInitialized;
                var hwnd = new WindowInteropHelper(w).Handle;
                // Without an HWND there is no hook to remove.
                if (hwnd == IntPtr.Zero) return;

                HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
                hwndSource.RemoveHook(WndProc);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Marks SC_MOVE as handled so that default processing does not start a move. The hook is a
        /// single static delegate shared by all windows, and removing it before adding keeps it
        /// from being attached twice to one HwndSource.
        /// </summary>
        [DebuggerStepThrough]
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            if (msg == WM_SYSCOMMAND)
            {
                // The low four bits carry extra information, so they are masked off: for example
                // 0xF012 & 0xFFF0 = 0xF010.
                int command = wParam.ToInt32() & 0xfff0;

                if (command == SC_MOVE)
                {
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Repositions every docked window whose target is the sender. ToList copies the matches,
        /// so changes to DockedWindows during an update do not break the loop.
        /// </summary>
        private static void DockTo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            e.Handled = true;
            foreach (var item in DockedWindows.Where(x => x.DockTo == sender).ToList())
            {
                item.UpdatePositionAndSize();
            }
        }

        private static void DockTo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            foreach (var item in DockedWindows.Where(x => x.DockTo == sender).ToList())
            {
                item.UpdatePositionAndSize();
            }
        }

        private static void DockTo_LocationChanged(object sender, EventArgs e)
        {
            var dockTo = sender as Window;
            // The target's SizeChanged handler is detached during the loop and attached again
            // afterwards, so a size change of the target raised meanwhile does not start a second
            // round of the same updates.
            dockTo.SizeChanged -= DockTo_SizeChanged;
            foreach (var item in DockedWindows.Where(x => x.DockTo == sender).ToList())
            {
                item.UpdatePositionAndSize();
            }
            dockTo.SizeChanged += DockTo_SizeChanged;
        }
        /// <summary>
        /// Only clears the target. The docked entries stay registered and from then on align to
        /// their owner or to a screen.
        /// </summary>
        private static void DockTo_Closed(object sender, EventArgs e)
        {
            foreach (var item in DockedWindows.Where(x => x.DockTo == sender).ToList())
            {
                item.DockToWindow(null);
            }
        }
        /// <summary>
        /// Both is returned when the window is in a floating list and also in DockedWindows.
        /// </summary>
        internal static AutoPositionType getAutoPosTypeOfWindow(Window w)
        {
            var _type = AutoPositionType.None;
            var _floatW = FindFloatingWindowInLists(w);
            if (_floatW != null)
            {
                _type = AutoPositionType.Floating;
            }
            var _dockW = FindDockedWindowInList(w);
            if (_dockW != null)
            {
                _type = AutoPositionType.Docked;
            }

            if (_dockW == null && _floatW == null)
            {
                _type = AutoPositionType.None;
            }
            else if (_dockW != null && _floatW != null)
            {
                _type = AutoPositionType.Both;
            }
            return _type;
        }
        /// <summary>
        /// First entry whose Window is the same reference; null input gives null.
        /// </summary>
        public static DockedWindow FindDockedWindowInList(Window toFind)
        {
            if (toFind == null)
            {
                return null;
            }
            return DockedWindows.FirstOrDefault(x => x.Window == toFind);
        }

        /// <summary>
        /// RightBottom_Windows is searched before LeftTop_Windows, and any exception gives null.
        /// </summary>
        public static FloatingWindow FindFloatingWindowInLists(Window toFind)
        {
            try
            {
                var _w = RightBottom_Windows.FirstOrDefault(w => w.Window == toFind);
                if (_w != null)
                {
                    return _w;
                }
                _w = LeftTop_Windows.FirstOrDefault(w => w.Window == toFind);
                if (_w != null)
                {
                    return _w;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Removes the window's first entry from LeftTop_Windows, otherwise from
        /// RightBottom_Windows, and returns the removed entry. When nothing matches, Remove(null)
        /// finds nothing and the result is null.
        /// </summary>
        private static FloatingWindow RemoveFromFloatingWindowList(Window w)
        {
            var _w = LeftTop_Windows.FirstOrDefault(x => x.Window == w);
            LeftTop_Windows.Remove(_w);
            if (_w != null)
            {
                return _w;
            }
            _w = RightBottom_Windows.FirstOrDefault(x => x.Window == w);
            RightBottom_Windows.Remove(_w);
            if (_w != null)
            {
                return _w;
            }
            return null;
        }

        /// <summary>
        /// A nonzero proportion means that axis is sized by code, and 0 hands it to SizeToContent.
        /// Lifted comparisons make null count as nonzero, so (null, null) gives Manual and (0.5, 0)
        /// gives Height.
        /// </summary>
        private static void SetSizeToContent(Window toPosition, double? proportionHorizontal, double? proportionVertical)
        {
            if (proportionHorizontal != 0 && proportionVertical != 0)
            {
                toPosition.SizeToContent = SizeToContent.Manual;
            }
            else if (proportionHorizontal != 0 && proportionVertical == 0)
            {
                toPosition.SizeToContent = SizeToContent.Height;
            }
            else if (proportionHorizontal == 0 && proportionVertical != 0)
            {
                toPosition.SizeToContent = SizeToContent.Width;
            }
            else
            {
                toPosition.SizeToContent = SizeToContent.WidthAndHeight;
            }
        }

        #region DockedWindows

        /// <summary>
        /// Removing first keeps the window handlers from being attached twice. The owner handlers
        /// are attached only while at least one docked entry is registered.
        /// </summary>
        private static void RegisterDockedHandlers(Window window)
        {
            UnregisterDockedHandlers(window);
            var owner = window.Owner;
            if (window != null)
            {
                window.Closing += DockedWindow_Closing;
                window.Closed += DockedWindow_Closed;
                window.SizeChanged += DockedWindow_SizeChanged;
            }
            if (owner != null && DockedWindows.Count > 0)
            {
                owner.StateChanged += DockedOwner_StateChanged;
                owner.IsVisibleChanged += DockedOwner_IsVisibleChanged;
                owner.Closed += DockedOwner_Closed;
            }
        }

        /// <summary>
        /// Ends docking for a window that has closed. Windows without an entry are ignored.
        /// </summary>
        private static void DockedWindow_Closed(object sender, EventArgs e)
        {
            var _w = sender as Window;
            DockedWindow item = FindDockedWindowInList(_w);
            if (item == null)
            {
                return;
            }
            StopDockForWindow(item);
        }

        /// <summary>
        /// The owner handlers are removed only once no docked entry remains, so other docked
        /// windows of the owner keep being updated.
        /// </summary>
        private static void UnregisterDockedHandlers(Window window)
        {
            var owner = window.Owner;
            if (window != null)
            {
                window.Closing -= DockedWindow_Closing;
                window.Closed -= DockedWindow_Closed;
                window.SizeChanged -= DockedWindow_SizeChanged;
            }
            if (owner != null && DockedWindows.Count <= 0)
            {
                owner.StateChanged -= DockedOwner_StateChanged;
                owner.IsVisibleChanged -= DockedOwner_IsVisibleChanged;
                owner.Closed -= DockedOwner_Closed;
            }
        }
        /// <summary>
        /// Reads Window's non-public _showingAsDialog field through reflection.
        /// </summary>
        public static bool IsModal(this Window window)
        {
            return (bool)typeof(Window).GetField("_showingAsDialog",
           System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(window);

        }
        /// <summary>
        /// Clears any floating and docked registration of the window, validates the alignment, sets
        /// the owner unless the window is shown as a dialog, then creates and registers the entry.
        /// It positions the window at once if it is loaded and visible, and otherwise on its first
        /// Loaded event. The InvalidOperationException for bad alignments comes after the old
        /// registrations have already been removed.
        /// </summary>
        public static DockedWindow ConfigureAsDockedWindow(
            Window window, Window owner, Window alignTo, Thickness offset,
            WindowAlignment windowPosition,
            double? percentWidth, double? percentHeight,
            bool isMoveable = false, bool forceAbsoluteMargins = false, bool ignoreSizeToContent = false)
        {
            StopFloatForWindow(window);
            var dockedWin = FindDockedWindowInList(window);
            UnregisterDockedHandlers(window);
            StopDockForWindow(dockedWin);
            if (!CheckWindowAlignment(windowPosition))
            {
                throw new InvalidOperationException("Window Alignment has flag left and right OR top and bottom");
            }
            if (!window.IsModal())
            {
                window.Owner = owner;
            }
            dockedWin = new DockedWindow(window, alignTo, offset, windowPosition, percentWidth, percentHeight, isMoveable, forceAbsoluteMargins);
            DockedWindows.Add(dockedWin);
            if (!ignoreSizeToContent)
            {
                // SetSizeToContent runs before the mirror is set, so the mirror reads back the
                // final value.
                SetSizeToContent(window, percentWidth, percentHeight);
            }
            // Copying the window's own value means the setter's comparison finds nothing to push
            // back to the window.
            dockedWin.SizeToContent = window.SizeToContent;
            if (window.IsLoaded && window.IsVisible)
            {
                dockedWin.UpdatePositionAndSize();
            }
            else
            {
                // A one-shot handler: Window_Loaded removes itself.
                window.Loaded += Window_Loaded;
            }
            RegisterDockedHandlers(window);
            return dockedWin;
        }

        /// <summary>
        /// Detaches itself so it runs once per subscription, then positions the window if it is
        /// still docked.
        /// </summary>
        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var window = (Window)sender;
            window.Loaded -= Window_Loaded;
            var docked_w = FindDockedWindowInList(window);
            if (docked_w != null)
                docked_w.UpdatePositionAndSize();
        }

        /// <summary>
        /// The entry is removed from DockedWindows before Dispose, so the undockWindow call inside
        /// Dispose finds nothing docked. Setting the parameter to null only clears the local copy.
        /// </summary>
        public static void StopDockForWindow(DockedWindow docked_w)
        {
            if (docked_w == null)
            {
                return;
            }
            DockedWindows.Remove(docked_w);
            UnregisterDockedHandlers(docked_w.Window);
            docked_w.RemoveHandlers();
            docked_w.Dispose();
            docked_w = null;
        }
        #endregion
        /// <summary>
        /// Rejects Left|Right and Top|Bottom; Center alone or Outside|Left passes.
        /// </summary>
        private static bool CheckWindowAlignment(WindowAlignment windowPosition)
        {
            if (windowPosition.HasFlag(WindowAlignment.Left) && windowPosition.HasFlag(WindowAlignment.Right)) return false;
            if (windowPosition.HasFlag(WindowAlignment.Top) && windowPosition.HasFlag(WindowAlignment.Bottom)) return false;
            return true;
        }
        #region FloatingWindows


        /// <summary>
        /// The owner handlers are removed and then added, so each owner keeps one subscription per
        /// handler. ConfigureAsFloatingWindow adds the entry before calling this, so the count test
        /// holds on that path.
        /// </summary>
        private static void RegisterFloatingHandlers(Window window)
        {
            var owner = window.Owner;
            if (window != null)
            {
                window.Closing += FloatingWindow_Closing;
                window.SizeChanged += FloatingWindow_SizeChanged;
            }
            if (owner != null && (LeftTop_Windows.Count + RightBottom_Windows.Count) > 0)
            {
                owner.SizeChanged -= FloatingOwner_SizeChanged;
                owner.IsVisibleChanged -= FloatingOwner_IsVisibleChanged;
                owner.LocationChanged -= FloatingOwner_LocationChanged;
                owner.Closing -= FloatingOwner_Closing;
                owner.StateChanged -= FloatingOwner_StateChanged;

                owner.SizeChanged += FloatingOwner_SizeChanged;
                owner.IsVisibleChanged += FloatingOwner_IsVisibleChanged;
                owner.LocationChanged += FloatingOwner_LocationChanged;
                owner.Closing += FloatingOwner_Closing;
                owner.StateChanged += FloatingOwner_StateChanged;
            }
        }

        /// <summary>
        /// The owner handlers are removed only when no floating entry for a different window
        /// remains in either list. Entries that belong to other owners count too.
        /// </summary>
        private static void UnregisterFloatingHandlers(Window window)
        {
            var owner = window.Owner;
            if (window != null)
            {
                window.Closing -= FloatingWindow_Closing;
                window.SizeChanged -= FloatingWindow_SizeChanged;
            }
            if (owner != null && !LeftTop_Windows.Concat(RightBottom_Windows).Any(x => x.Window != window))
            {
                owner.SizeChanged -= FloatingOwner_SizeChanged;
                owner.IsVisibleChanged -= FloatingOwner_IsVisibleChanged;
                owner.LocationChanged -= FloatingOwner_LocationChanged;
                owner.Closing -= FloatingOwner_Closing;
                owner.StateChanged -= FloatingOwner_StateChanged;
            }
        }
        /// <summary>
        /// Ends docking, sets the owner and builds the entry; moveability is applied at once. It
        /// then removes any earlier floating entry of the window, which repositions the others,
        /// assigns an Index, adds and sorts the entry, and computes its geometry. Example: indexes
        /// 0 and 3 in the target list give 4; with an empty list the highest saved Index plus one
        /// is used, or 0.
        /// </summary>
        public static FloatingWindow ConfigureAsFloatingWindow(Window toFloat, Window owner, WindowFloating floatDirection, Point offsetToNeighbourWindows, double proportionToOwnerHorizontally, double proportionToOwnerVertically, bool isMoveable = false)
        {
            StopDockForWindow(FindDockedWindowInList(toFloat));
            toFloat.Owner = owner;
            FloatingWindow newWindow = new FloatingWindow(toFloat, offsetToNeighbourWindows, floatDirection, proportionToOwnerHorizontally, proportionToOwnerVertically, isMoveable);
            FloatingWindow already = FindFloatingWindowInLists(toFloat);
            // Runs after the new entry is built but before it is added, so only the old entry for
            // the window is removed.
            WindowHelper.StopFloatForWindow(toFloat);
            if (newWindow.GetList().Count > 0)
            {
                newWindow.Index = newWindow.GetList().Max(x => x.Index) + 1;
            }
            else
            {
                if (WindowHelper.SavedFloatingWindows.Count > 0)
                {
                    newWindow.Index = WindowHelper.SavedFloatingWindows.Max(x => x.Index) + 1;
                }
                else
                {
                    newWindow.Index = 0;
                }
            }
            newWindow.GetList().Add(newWindow);
            OrderFloatingListsByIndex();
            newWindow.UpdatePositionAndSize();
            SetSizeToContent(toFloat, proportionToOwnerHorizontally, proportionToOwnerVertically);
            RegisterFloatingHandlers(toFloat);
            newWindow.SizeToContent = toFloat.SizeToContent;
            return newWindow;
        }



        /// <summary>
        /// Detaches the handlers, removes the entry and repositions all remaining floating windows
        /// so its gap closes.
        /// </summary>
        public static void StopFloatForWindow(Window _toStop)
        {
            if (_toStop == null)
            {
                return;
            }
            UnregisterFloatingHandlers(_toStop);
            RemoveFromFloatingWindowList(_toStop);
            UpdateAllFloatingWindows();
        }
        #endregion
        /// <summary>
        /// Assigns new sorted List instances; OrderBy keeps equal indexes in their previous order.
        /// A list obtained earlier from GetList no longer matches the static field afterwards.
        /// </summary>
        public static void OrderFloatingListsByIndex()
        {
            WindowHelper.LeftTop_Windows = WindowHelper.LeftTop_Windows.OrderBy(x => x.Index).ToList();
            WindowHelper.RightBottom_Windows = WindowHelper.RightBottom_Windows.OrderBy(x => x.Index).ToList();
        }
        /// <summary>
        /// Makes the window non-movable and rebuilds its saved placement. A saved floating entry
        /// takes precedence over a saved docked one, and a window with neither keeps only the
        /// non-movable state.
        /// </summary>
        public static void redockWindow(Window _toDock)
        {
            if (_toDock == null)
            {
                return;
            }
            WindowHelper.SetWindowNotMoveable(_toDock);
            var floatw = FindSavedFloatingWindow(_toDock);
            if (floatw != null)
            {
                var new_w = WindowHelper.ConfigureAsFloatingWindow(_toDock, _toDock.Owner, floatw.FloatDirection, floatw.OffsetToNeighbours, floatw.ProportionToOwnerHorizontally, floatw.ProportionToOwnerVertically, false);
                // Moving the entry to the end and then restoring the saved Index lets the sort put
                // it back in its former place in the stack.
                new_w.GetList().Remove(new_w);
                new_w.GetList().Add(new_w);
                new_w.Index = floatw.Index;
                // A redocked window no longer ends floating when it is dragged.
                _toDock.LocationChanged -= UndockedWindow_Moved;
                OrderFloatingListsByIndex();
                UpdateAllFloatingWindows();
                SavedFloatingWindows.Remove(floatw);
                floatw = null;
                return;
            }

            var dockW = FindSavedDockedWindow(_toDock);
            if (dockW != null)
            {

                // Docks to the saved UndockedFrom target under the window's current owner, not
                // movable, with SizeToContent set from the saved percentages.
                WindowHelper.ConfigureAsDockedWindow(_toDock, _toDock.Owner, dockW.UndockedFrom, dockW.Offset, dockW.WindowPosition, dockW.PercentWidth, dockW.PercentHeight, false, false, false);
                SavedDockedWindows.Remove(dockW);
                dockW = null;
                return;
            }
        }



        /// <summary>
        /// A floating entry stays in its list but is saved and watched for moves, so a user drag
        /// ends floating through UndockedWindow_Moved. A docked entry remembers its target, is
        /// saved and is stopped. The window is made movable in both cases.
        /// </summary>
        public static void undockWindow(Window _toUndock)
        {
            if (_toUndock == null)
            {
                return;
            }
            var positionType = getAutoPosTypeOfWindow(_toUndock);
            if (positionType == AutoPositionType.None)
            {
                return;
            }
            if (positionType == AutoPositionType.Floating || positionType == AutoPositionType.Both)
            {
                var _w = FindFloatingWindowInLists(_toUndock);
                // Contains compares references; Remove followed by Add moves an existing entry to
                // the end instead of adding a duplicate.
                if (!SavedFloatingWindows.Contains(_w))
                {
                    SavedFloatingWindows.Add(_w);
                }
                else
                {
                    SavedFloatingWindows.Remove(_w);
                    SavedFloatingWindows.Add(_w);
                }
                _toUndock.LocationChanged -= UndockedWindow_Moved;
                _toUndock.LocationChanged += UndockedWindow_Moved;
            }
            if (positionType == AutoPositionType.Docked || positionType == AutoPositionType.Both)
            {
                var _w = FindDockedWindowInList(_toUndock);
                // UndockedFrom must be set before DockToWindow(null) clears DockTo.
                _w.UndockedFrom = _w.DockTo;
                _w.DockToWindow(null);
                SavedDockedWindows.Remove(_w);
                SavedDockedWindows.Add(_w);
                // StopDockForWindow removes the entry before disposing it, so the undockWindow
                // call made inside Dispose no longer finds it docked.
                StopDockForWindow(FindDockedWindowInList(_toUndock));
            }
            WindowHelper.SetWindowMoveable(_toUndock);
        }

        private static void FloatingOwner_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Any owner event repositions every floating window in both lists, not only those of the
        /// sender.
        /// </summary>
        private static void FloatingOwner_StateChanged(object sender, EventArgs e)
        {
            WindowHelper.UpdateAllFloatingWindows();
        }

        private static void FloatingOwner_LocationChanged(object sender, EventArgs e)
        {
            WindowHelper.UpdateAllFloatingWindows();
        }

        private static void FloatingOwner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void FloatingOwner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowHelper.UpdateAllFloatingWindows();
        }
        #region Redock & Undock
        /// <summary>
        /// Reacts only while the pointer is over the window, so location changes that happen
        /// without the pointer over it are ignored. The saved entry stays in SavedFloatingWindows
        /// for redockWindow.
        /// </summary>
        private static void UndockedWindow_Moved(object sender, EventArgs e)
        {
            var _w = sender as Window;
            if (!_w.IsMouseOver) return;

            //Prevent firing when other windows get moved
            _w.LocationChanged -= UndockedWindow_Moved;

            //If we let u move our window, we need to move all undcoked windows
            WindowHelper.UpdateAllFloatingWindows();
            StopFloatForWindow(_w);
        }
        /// <summary>
        /// First saved entry whose Window is the same reference.
        /// </summary>
        private static DockedWindow FindSavedDockedWindow(Window w)
        {
            return SavedDockedWindows.FirstOrDefault(dw => dw.Window == w);
        }
        private static FloatingWindow FindSavedFloatingWindow(Window w)
        {
            return SavedFloatingWindows.FirstOrDefault(fw => fw.Window == w);
        }
        /// <summary>
        /// Every registered docked window is recomputed, whatever its owner.
        /// </summary>
        public static void UpdateAllDockedWindows()
        {
            foreach (var item in DockedWindows)
            {
                item.NeedRepositioning = true;

            }
            foreach (var item in DockedWindows)
            {
                item.UpdatePositionAndSize();
            }
        }
        /// <summary>
        /// All entries are computed first and written second, because each position depends on the
        /// new_width and new_height of its neighbours. DisableProcessing holds off dispatcher
        /// processing while this runs. An exception ends the pass and is discarded, so entries
        /// after the failing one keep their old values.
        /// </summary>
        public static void UpdateAllFloatingWindows()
        {
            try
            {
                using (Dispatcher.CurrentDispatcher.DisableProcessing())
                {
                    var LT_Count = LeftTop_Windows.Count;
                    var RB_Count = RightBottom_Windows.Count;
                    if (LT_Count > 0)
                    {
                        LeftTop_Windows.ForEach(fw => fw.UpdatePositionAndSize());
                    }
                    if (RB_Count > 0)
                    {
                        RightBottom_Windows.ForEach(fw => fw.UpdatePositionAndSize());
                    }
                    if (LT_Count > 0)
                    {
                        LeftTop_Windows.ForEach(fw => fw.setToWindow());
                    }
                    if (RB_Count > 0)
                    {
                        RightBottom_Windows.ForEach(fw => fw.setToWindow());
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region DockedWindow functionss
        /// <summary>
        /// Returns the size as NaN on any axis that ends up zero or below, which the setters treat
        /// as leaving that axis alone. A given fraction scales the available space; without a
        /// fraction, the size is the space left beside a docked target. Without either, the axis is
        /// 0 and becomes NaN.
        /// </summary>
        private static System.Windows.Size? RescaleWindow
             (Window w, Window dockTo, Thickness offsetToAdd, double? _percentWidth, double? _percentHeight, Bounds _availableSpace)
        {
            double width = 0;
            double height = 0;
            var dw = WindowHelper.FindDockedWindowInList(dockTo);
            var window_dw = WindowHelper.FindDockedWindowInList(w);
            if (w == null)
            {
                return null;
            }
            #region HEIGHT==============================================================
            // Example: available height 600 and fraction 0.5 give 300; a fraction of exactly 1
            // with top and bottom offsets of 10 gives 580. Values of 0 or below give 0.
            if (_percentHeight != null)
            {
                if (_percentHeight.Value == 1)
                {
                    height = _percentHeight.Value > 0 ? (_availableSpace.Height - (offsetToAdd.Bottom + offsetToAdd.Top)) * _percentHeight.Value : 0;
                }
                else
                {
                    height = _percentHeight.Value > 0 ? (_availableSpace.Height) * _percentHeight.Value : 0;
                }

            }
            else if (dockTo != null)
            {
                // When the target has not been laid out yet (ActualHeight 0), the Height stored in
                // the target's own docked entry is used, if it has one.
                var dockTo_height = dockTo.ActualHeight == 0 && dw != null ? dw.Height : dockTo.ActualHeight;
                if (dw != null && dw.WindowPosition.HasFlag(WindowAlignment.Top))
                {
                    dockTo_height = dockTo_height + dw.Offset.Top;
                }
                else if (dw != null && dw.WindowPosition.HasFlag(WindowAlignment.Bottom))
                {
                    dockTo_height = dockTo_height + dw.Offset.Bottom;
                }
                // The space left under or above the target, minus the target's own top or bottom
                // margin and this window's top and bottom margins.
                height = _availableSpace.Height - dockTo_height - (window_dw.Offset.Top + window_dw.Offset.Bottom);
            }
            #endregion
            #region WIDTH===============================================================
            if (_percentWidth != null)
            {
                if (_percentWidth.Value == 1)
                {
                    width = _percentWidth.Value > 0 ? (_availableSpace.Width - (offsetToAdd.Left + offsetToAdd.Right)) * _percentWidth.Value : 0;
                }
                else
                {
                    width = _percentWidth.Value > 0 ? (_availableSpace.Width) * _percentWidth.Value : 0;
                }

            }
            else if (dockTo != null)
            {
                // A target that is not itself docked gives width 0, which becomes NaN, so the
                // window keeps its width.
                dw = WindowHelper.FindDockedWindowInList(dockTo);
                if (dw == null)
                {
                    width = 0;
                }
                else
                {
                    var dockTo_width = dockTo.ActualWidth == 0 && dw != null ? dw.Width : dockTo.ActualWidth;

                    if (dw.WindowPosition.HasFlag(WindowAlignment.Left))
                    {
                        dockTo_width = dockTo_width + dw.Offset.Left;
                    }
                    else if (dw.WindowPosition.HasFlag(WindowAlignment.Right))
                    {
                        dockTo_width = dockTo_width + dw.Offset.Right;
                    }
                    // Example: available width 1000, a target 300 wide docked Left with
                    // Offset.Left 20, and offsets of 5 on each side give 1000-320-10 = 670.
                    width = _availableSpace.Width - dockTo_width - (dw != null ? offsetToAdd.Right + offsetToAdd.Left : 0);
                }
            }
            #endregion
            // Math.Round rounds halves to even by default: 2.5 becomes 2 and 3.5 becomes 4.
            width = Math.Round(width);
            height = Math.Round(height);
            if (height <= 0)
            {
                height = Double.NaN;
            }
            if (width <= 0)
            {
                width = Double.NaN;
            }
            return new System.Windows.Size(width, height);
        }



        /// <summary>
        /// Resizable windows are skipped. Others are repositioned only when their desired size
        /// differs from the last one recorded, so a resize caused by SetToWindow with an unchanged
        /// desired size does not start the cycle again.
        /// </summary>
        private static void DockedWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var _w = sender as Window;
            if (_w.ResizeMode == ResizeMode.CanResize) return;
            DockedWindow dw = WindowHelper.FindDockedWindowInList(sender as Window);
            if (_w.DesiredSize.Width != dw.previouswidth || _w.DesiredSize.Height != dw.previousheight)
            {
                dw.previouswidth = _w.DesiredSize.Width;
                dw.previousheight = _w.DesiredSize.Height;
                dw.UpdatePositionAndSize();
            }
            else
            {
                dw.previouswidth = _w.DesiredSize.Width;
                dw.previousheight = _w.DesiredSize.Height;
            }
        }

        private static void DockedWindow_Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }
            var dw = WindowHelper.FindDockedWindowInList(sender as Window);
            if (dw.Window is EvbeZa.ZZWindow)
            {
                if ((dw.Window as EvbeZa.ZZWindow).PreventClosing)
                {
                    return;
                }
            }
        }

        private static void DockedOwner_LocationChanged(object sender, EventArgs e)
        {
            WindowHelper.UpdateAllDockedWindows();
        }

        private static void DockedOwner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowHelper.UpdateAllDockedWindows();
        }

        /// <summary>
        /// Repositions every docked window, not only those owned by the sender.
        /// </summary>
        private static void DockedOwner_StateChanged(object sender, EventArgs e)
        {
            WindowHelper.UpdateAllDockedWindows();
        }

        private static void DockedOwner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Closes every docked window owned by the closed window. Docking is stopped before Close,
        /// so the window's own Closed handler finds no entry.
        /// </summary>
        private static void DockedOwner_Closed(object sender, EventArgs e)
        {
            for (int i = 0; i < DockedWindows.Count; i++)
            {
                var dw = DockedWindows[i];
                if (dw.Window != null && dw.Window.Owner == sender)
                {
                    WindowHelper.StopDockForWindow(dw);
                    dw.Window.Close();
                    // StopDockForWindow removed the current element, which shifts the next one
                    // into index i. For [A,B] with A owned, i goes 0, then -1, then 0, and B is
                    // checked.
                    i--;
                }
            }
        }
        #endregion

        #region FloatingWindow functions
        /// <summary>
        /// Any resize of a floating window re-lays out all floating windows, since its size changes
        /// the columns and stacks of the others.
        /// </summary>
        private static void FloatingWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowHelper.UpdateAllFloatingWindows();
        }

        /// <summary>
        /// A close already cancelled by an earlier handler is ignored. Otherwise the entry is
        /// removed so the neighbours close the gap.
        /// </summary>
        private static void FloatingWindow_Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }
            WindowHelper.StopFloatForWindow(sender as Window);
            WindowHelper.UpdateAllFloatingWindows();
        }

        #endregion
        #endregion

        #region OverlayWindow

        /// <summary>
        /// Active overlays. start adds an overlay and stop removes it; getOverlayWindow searches
        /// this list by TopWindow.
        /// </summary>
        private static List<OverlayWindow> _overLayWindows = new List<OverlayWindow>();
        /// <summary>
        /// Keeps TopWindow over LowerWindow's bounds: LowerWindow's movement and size changes call
        /// repos, and activating LowerWindow brings TopWindow forward.
        /// </summary>
        public class OverlayWindow
        {
            /// <summary>
            /// If either window is null, nothing is registered and both properties stay null.
            /// </summary>
            public OverlayWindow(Window topWindow, Window lowerWindow, bool closeTopWindowIfLowerWindowCloses, bool hideLowerWindow)
            {
                if (topWindow == null || lowerWindow == null)
                {
                    return;
                }
                this.TopWindow = topWindow;
                this.LowerWindow = lowerWindow;
                start(closeTopWindowIfLowerWindowCloses, hideLowerWindow);
            }

            private bool _Paused = false;
            /// <summary>
            /// Registers the overlay, blocks moving the top window, optionally hides the lower one,
            /// subscribes to both windows and places the top window once.
            /// </summary>
            private void start(bool closeTopWindowIfLowerWindowCloses, bool hideLowerWindow)
            {
                _overLayWindows.Add(this);
                WindowHelper.SetWindowNotMoveable(this.TopWindow);
                // The top window takes the lower window's owner only if it has none;
                // ShowHalfTransparentWnd sets the owner itself, so its window keeps that owner.
                if (TopWindow.Owner == null)
                    TopWindow.Owner = LowerWindow.Owner;
                if (hideLowerWindow)
                {
                    LowerWindow.Hide();
                }

                LowerWindow.LocationChanged += LowerWindow_LocationChanged;
                LowerWindow.SizeChanged += LowerWindow_SizeChanged;
                LowerWindow.Activated += LowerWindow_Activated;

                this.TopWindow.Closed += TopWindow_Closed;
                this.TopWindow.IsVisibleChanged += TopWindow_IsVisibleChanged;


                if (closeTopWindowIfLowerWindowCloses)
                    this.LowerWindow.Closed += LowerWindow_Closed;

                this.repos();
            }

            private void TopWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {

            }

            /// <summary>
            /// Keeps the overlay in front whenever the window under it is activated.
            /// </summary>
            private void LowerWindow_Activated(object sender, EventArgs e)
            {
                if (TopWindow != null && TopWindow.IsVisible)
                    TopWindow.Activate();
            }

            /// <summary>
            /// pause shows the lower window and stops repos; resume hides the lower window,
            /// whatever hideLowerWindow was at start, and repositions.
            /// </summary>
            public void pause()
            {
                _Paused = true;
                LowerWindow.Show();
            }
            public void resume()
            {
                LowerWindow.Hide();
                _Paused = false;
                repos();
            }
            /// <summary>
            /// Detaches all handlers and unregisters the overlay without closing TopWindow. By
            /// default the lower window is shown again, and errors from that Show are ignored.
            /// </summary>
            public void stop(bool showLowerWindow = true)
            {
                if (LowerWindow != null)
                {
                    this.LowerWindow.LocationChanged -= LowerWindow_LocationChanged;
                    this.LowerWindow.SizeChanged -= LowerWindow_SizeChanged;
                    this.LowerWindow.Closed -= LowerWindow_Closed;
                    LowerWindow.Activated -= LowerWindow_Activated;
                    try
                    {
                        if (showLowerWindow)
                        {
                            this.LowerWindow.Show();
                        }
                    }
                    catch (Exception)
                    {
                    }

                }

                if (TopWindow != null)
                {
                    this.TopWindow.Closed -= TopWindow_Closed;
                    this.TopWindow.IsVisibleChanged -= TopWindow_IsVisibleChanged;

                }

                _overLayWindows.Remove(this);
            }
            /// <summary>
            /// Closing the top window ends the overlay and shows the lower window again.
            /// </summary>
            private void TopWindow_Closed(object sender, EventArgs e)
            {
                this.stop();
            }
            /// <summary>
            /// Closing the top window then runs TopWindow_Closed and stop, whose Show on the closed
            /// lower window sits inside the try.
            /// </summary>
            private void LowerWindow_Closed(object sender, EventArgs e)
            {
                this.TopWindow.Close();
            }
            public Window TopWindow { get; private set; }
            public Window LowerWindow { get; private set; }
            public bool Paused
            {
                get { return _Paused; }
            }
            /// <summary>
            /// Returns false while paused. For a maximized lower window, the top-left corner comes
            /// from its screen, because WPF keeps the restore position in Left and Top while
            /// maximized. The top window then takes the lower window's actual size.
            /// </summary>
            public bool repos()
            {
                if (this.Paused)
                {
                    return false;
                }

                double top = 0;
                double left = 0;
                if (LowerWindow.WindowState == WindowState.Maximized)
                {
                    var screen = WindowHelper.CurrentScreen(LowerWindow);
                    top = screen.Bounds.Top;
                    left = screen.Bounds.Left;
                }
                else
                {
                    top = this.LowerWindow.Top;
                    left = this.LowerWindow.Left;
                }

                // Dispatcher processing is held off while the four values change, and the top
                // window is activated so it stays in front.
                using (TopWindow.Dispatcher.DisableProcessing())
                {
                    this.TopWindow.Left = left;
                    this.TopWindow.Top = top;
                    this.TopWindow.Height = this.LowerWindow.ActualHeight;
                    this.TopWindow.Width = this.LowerWindow.ActualWidth;
                    if (this.TopWindow.IsVisible)
                        this.TopWindow.Activate();
                }
                return true;
            }
            private void LowerWindow_SizeChanged(object sender, SizeChangedEventArgs e)
            {
                this.repos();
            }
            private void LowerWindow_LocationChanged(object sender, EventArgs e)
            {
                this.repos();
            }
        }
        /// <summary>
        /// Finds the overlay by its top window. SingleOrDefault throws InvalidOperationException if
        /// more than one overlay uses the same top window.
        /// </summary>
        public static OverlayWindow getOverlayWindow(Window w)
        {
            return _overLayWindows.SingleOrDefault(x => x.TopWindow == w);
        }

        #endregion


    }
}
