/*
 * Declares the user32 entry points, constants and marshalled layouts needed to find the monitor a
 * window is on and that monitor's usable area. MonitorFromWindow turns a window handle into a
 * monitor handle. GetMonitorInfo then fills a MONITORINFOEX for that monitor, with the full bounds
 * in rcMonitor and the area left free of taskbars in rcWork. SystemParametersInfo with
 * SPI_GETWORKAREA fills a WindowPositionRect directly. GetSystemMetrics with SM_CMONITORS returns
 * how many monitors there are.
 */
using System;
using System.Runtime.InteropServices;

namespace ZZHelper
{
    /// <summary>
    /// The user32 calls that WindowExtensionMethods uses to find the work area of a window's
    /// monitor.
    /// </summary>
    internal static class OSInterop
    {
        public const int SPI_GETWORKAREA = 0x0030;

        public enum SystemMetric
        {
            SM_CMONITORS = 80
        }

        /// <summary>
        /// Decides what MonitorFromWindow returns for a window that lies on no monitor:
        /// DEFAULTTONULL gives IntPtr.Zero, while the other two values always give a real monitor
        /// handle.
        /// </summary>
        public enum MONITOR_DEFAULT
        {
            MONITOR_DEFAULTTONULL = 0,
            MONITOR_DEFAULTTOPRIMARY = 1,
            MONITOR_DEFAULTTONEAREST = 2
        }

        /// <summary>
        /// The Win32 RECT, edges in screen pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WindowPositionRect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Right and bottom are edges, not last pixels, so a rect from 100 to 1380 is 1280
            /// wide.
            /// </summary>
            public int width { get { return right - left; } }
            public int height { get { return bottom - top; } }
        }

        /// <summary>
        /// A class rather than a struct, so it is passed by reference and GetMonitorInfo can write
        /// into the same object through the [In, Out] parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
        public class MONITORINFOEX
        {
            /// <summary>
            /// Windows reads cbSize before filling anything, so it must hold this type's marshalled
            /// size at the moment of the call.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFOEX));
            public WindowPositionRect rcMonitor = new WindowPositionRect();
            public WindowPositionRect rcWork = new WindowPositionRect();
            public int dwFlags = 0;
            /// <summary>
            /// A fixed 32-character inline buffer for the device name, marshalled together with the
            /// rest of the layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice = new char[32];
        }

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error give the reason after a false return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SystemParametersInfo(int uiAction, int uiParam, ref WindowPositionRect pvParam, int fWinIni);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(HandleRef hwnd, MONITOR_DEFAULT dwFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(HandleRef hmonitor, [In, Out] MONITORINFOEX info);
    }
}
