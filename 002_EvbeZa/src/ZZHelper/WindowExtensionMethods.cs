using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ZZHelper
{
    /// <summary>
    /// Extensions that work out window and content positions in screen coordinates from window
    /// state and system metrics.
    /// </summary>
    internal static class WindowExtensionMethods
    {
        #region Bounds
        /// <summary>
        /// A maximized window's Left and Top still hold its restored position, so the top-left
        /// corner of the monitor work area is used instead.
        /// </summary>
        public static Point GetAbsolutePosition(this Window w)
        {
            if (w.WindowState != WindowState.Maximized)
                return new Point(w.Left, w.Top);

            Int32Rect workingArea;
            // Fall back to the system work area when no monitor count is reported.
            // Otherwise go with the multi-monitor API.
            if (OSInterop.GetSystemMetrics(OSInterop.SystemMetric.SM_CMONITORS) == 0)
            {
                // Get the working area excluding taskbar.
                var rcWork = new OSInterop.WindowPositionRect();
                // SPI_GETWORKAREA gives the primary monitor's work area, which excludes the
                // taskbar.
                OSInterop.SystemParametersInfo(OSInterop.SPI_GETWORKAREA, 0, ref rcWork, 0);
                workingArea = new Int32Rect(rcWork.left, rcWork.top, rcWork.width, rcWork.height);
            }
            else
            {
                // Get the working area for the monitor that the window is on...
                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(w);
                // EnsureHandle creates the window handle if it does not exist yet.
                // DEFAULTTONEAREST always resolves to a monitor, even for an off-screen window.
                IntPtr hMonitor = OSInterop.MonitorFromWindow(
                    new HandleRef(null, windowInteropHelper.EnsureHandle()),
                    OSInterop.MONITOR_DEFAULT.MONITOR_DEFAULTTONEAREST);

                // Get the monitor info.
                var monitorInfo = new OSInterop.MONITORINFOEX();
                // The return value is not checked. If the call fails, rcWork stays at its default
                // and the result is (0,0).
                OSInterop.GetMonitorInfo(new HandleRef(null, hMonitor), monitorInfo);

                workingArea = new Int32Rect(monitorInfo.rcWork.left, monitorInfo.rcWork.top,
                  monitorInfo.rcWork.width, monitorInfo.rcWork.height);
            }

            return new Point(workingArea.X, workingArea.Y);
        }

        public static WindowHelper.Bounds GetContentBounds(this Window w)
        {
            //due to inscruitable window padding/content issues, cannot reliably determin the window size 
            //doing this a generic manner. 
            WindowHelper.Bounds bnds = new WindowHelper.Bounds(0, 0, 0, 0);

            if (w.Content is FrameworkElement)
            {
                FrameworkElement content = w.Content as FrameworkElement;
                try
                {
                    // PointToScreen throws when the element is not connected to a presentation
                    // source, for example before the window is shown. Any exception falls through
                    // to the estimate from system metrics below.
                    Point contentPosition = content.PointToScreen(new Point(0, 0));
                    // PointToScreen gives device pixels; the bounds are in device-independent
                    // units like Width and Height and the Left and Top they are used for.
                    contentPosition = PresentationSource.FromVisual(content).CompositionTarget.TransformFromDevice.Transform(contentPosition);
                    bnds.Top = contentPosition.Y;
                    bnds.Left = contentPosition.X;
                    bnds.Width = content.ActualWidth;
                    bnds.Height = content.ActualHeight;
                    return bnds;
                }
                catch (Exception)
                {
                }
            }

            Point p = GetAbsolutePosition(w);
            bnds = new WindowHelper.Bounds(p.X, p.Y, w.ActualWidth, w.ActualHeight);
            double adjH = 0;
            double adjW = 0;
            // The exact type is compared, so subclasses of ZZWindow take the standard-frame path
            // below.
            if (w.GetType() == typeof(EvbeZa.ZZWindow))
            {
                if ((w as EvbeZa.ZZWindow).ShowTitleBar == true)
                {
                    var titleBarHeight = (w as EvbeZa.ZZWindow).TitleBarHeight;
                    if (titleBarHeight != null) { if (titleBarHeight.HasValue) { adjH += titleBarHeight.Value; bnds.Top += titleBarHeight.Value; } }
                }
            }
            else
            {
                if (w.WindowStyle == WindowStyle.SingleBorderWindow)
                {
                    adjH += SystemParameters.CaptionHeight; //title bar
                    bnds.Top += SystemParameters.CaptionHeight; //title bar
                    bnds.Top += SystemParameters.FixedFrameHorizontalBorderHeight;// border height
                    bnds.Left += SystemParameters.FixedFrameVerticalBorderWidth;//border width
                    adjW += 2 * SystemParameters.FixedFrameVerticalBorderWidth;
                    adjH += 2 * SystemParameters.FixedFrameHorizontalBorderHeight;
                }

                // add resize border to left, top, and both + border to top of content
                if (w.ResizeMode == ResizeMode.CanResize)
                {
                    bnds.Top += SystemParameters.ResizeFrameHorizontalBorderHeight;// border height
                    bnds.Left += SystemParameters.ResizeFrameVerticalBorderWidth;//border width

                    // reduce window size by the resizing borders
                    adjW += 2 * SystemParameters.ResizeFrameVerticalBorderWidth;
                    adjH += 2 * SystemParameters.ResizeFrameHorizontalBorderHeight;
                }

                // if maximized windows, there is an invisible 8px border around the 
                // edges that extend past the visible screen
                if (w.WindowState == WindowState.Maximized){
                    // The fixed 8 units is taken off the total height and width once, not per
                    // edge.
                    adjH += 8;
                    adjW += 8;
                }
                    
            }

            bnds.Width -= adjW;
            // Example: a 1000-wide single-border window with a 1-unit fixed border and CanResize
            // with a 4-unit resize border gives a width of 1000 - 2 - 8 = 990.
            bnds.Height -= adjH;
                
            return bnds;
        }

        /// <summary>
        /// These are outer-frame bounds, borders and title bar included. For a maximized window the
        /// origin is the work-area corner, not Left and Top.
        /// </summary>
        public static WindowHelper.Bounds GetBounds(this Window w)
        {
            WindowHelper.Bounds bnds = new WindowHelper.Bounds(0, 0, 0, 0);
            Point p = GetAbsolutePosition(w);
            bnds = new WindowHelper.Bounds(p.X, p.Y, w.ActualWidth, w.ActualHeight);

            return bnds;
        }

        #endregion
    }
}
