/*
 * Describes one display monitor in both device pixels and 96-DPI units, and finds the monitor for
 * a point, rectangle, visual or window handle. The static constructor records whether the system
 * reports multi-monitor support and reads the screen DPI once; every instance shares these values.
 * Each From method converts its input to pixels where needed and asks the monitor API for the
 * nearest monitor, or uses the PRIMARY_MONITOR sentinel when support is off. The constructor then
 * fills pixel bounds from monitor info and converts them to units. The app-bar part finds the
 * taskbar and subtracts it from the virtual screen area.
 */
using System;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows;
using System.Runtime.InteropServices;
using Point = System.Windows.Point;

namespace UHDBDCheckTool
{
    public class Screen
    {
        /// <summary>
        /// Sentinel handle used when multi-monitor support is off. The constructor recognizes it
        /// and uses the full-screen system metrics instead of querying monitor info.
        /// </summary>
        public const int PRIMARY_MONITOR = -1163005939;
        public const int MONITOR_DEFAULTTOPRIMARY = 0x00000001;
        public const int MONITOR_DEFAULTTONEAREST = 0x00000002;

        /// <summary>
        /// True when system metric 80 is nonzero. When false, every lookup returns a Screen built
        /// on the sentinel handle.
        /// </summary>
        static bool s_MultiMonitorSupport;
        static int s_DpiX, s_DpiY;

        private IntPtr m_hMonitor;
        private string m_DeviceName;
        private bool m_IsPrimary;
        public static string TaskBarName = "Shell_TrayWnd";

        /// <summary>
        /// Declared as a class so GetMonitorInfo can fill it in place through the [In, Out]
        /// parameter. szDevice is a fixed 32-character buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice;
        }

        /// <summary>
        /// Runs before any Screen member is used, so the support flag and DPI fields are ready for
        /// the conversions in the From methods.
        /// </summary>
        static Screen()
        {
            s_MultiMonitorSupport = GetSystemMetrics(80) != 0;
            InitDpi();
        }

        [DllImport("user32.dll")]
        static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);
        [DllImport("user32.dll")]
        static extern IntPtr MonitorFromPoint(POINT pt, int dwFlags);
        [DllImport("user32.dll")]
        static extern IntPtr MonitorFromRect(ref RECT rect, int dwFlags);
        [DllImport("user32.dll")]
        static extern bool GetMonitorInfo(
            HandleRef hmonitor, [In, Out]MONITORINFOEX monitorInfo);
        [DllImport("user32.dll")]
        static extern int GetSystemMetrics(int nIndex);
        [DllImport("User32.dll")]
        static extern IntPtr GetDC(HandleRef hWnd);
        [DllImport("User32.dll")]
        static extern int ReleaseDC(HandleRef hWnd, HandleRef hDC);
        [DllImport("GDI32.dll")]
        static extern int GetDeviceCaps(HandleRef hDC, int nIndex);

        #region Screen From...

        /// <summary>
        /// Takes a point in 96-DPI units; for example, at 144 DPI the point (100, 50) becomes pixel
        /// (150, 75) before the monitor lookup.
        /// </summary>
        public static Screen FromPoint(Point point)
        {
            return FromPixelPoint(ConvertToDevicePixels(point));
        }

        public static Screen FromPixelPoint(Point point)
        {
            if (s_MultiMonitorSupport)
            {
                // Coordinates are truncated toward zero, so (150.9, 75.2) becomes (150, 75).
                POINT pt = new POINT((int)point.X, (int)point.Y);
                // With MONITOR_DEFAULTTONEAREST, a point outside every monitor maps to the closest
                // monitor instead of to none.
                return new Screen(MonitorFromPoint(pt, MONITOR_DEFAULTTONEAREST));
            }
            else
            {
                return new Screen((IntPtr)PRIMARY_MONITOR);
            }
        }

        public static Screen FromRect(Rect rect)
        {
            return FromPixelRect(ConvertToDevicePixels(rect));
        }

        public static Screen FromPixelRect(Rect rect)
        {
            if (s_MultiMonitorSupport)
            {
                // Each edge is truncated to int and stored as left, top, right and bottom rather
                // than as position and size.
                RECT r = new RECT();
                r.Left = (int)rect.Left;
                r.Top = (int)rect.Top;
                r.Right = (int)rect.Right;
                r.Bottom = (int)rect.Bottom;
                return new Screen(MonitorFromRect(ref r, MONITOR_DEFAULTTONEAREST));
            }
            else
            {
                return new Screen((IntPtr)PRIMARY_MONITOR);
            }
        }

        public static Screen FromVisual(Visual visual)
        {
            // A visual with no presentation source gives null here. A source that is not an
            // HwndSource makes the cast throw InvalidCastException.
            HwndSource source = (HwndSource)PresentationSource.FromVisual(visual);
            if (source != null)
            {
                IntPtr handle = source.Handle;

                return FromHandleInternal(handle);
            }

            return null;//if no HwndSource, no Visual as well. Just return null;
        }

        public static Screen FromHandle(IntPtr hwnd)
        {
            return FromHandleInternal(hwnd);
        }

        internal static Screen FromHandleInternal(IntPtr hwnd)
        {
            if (s_MultiMonitorSupport)
            {
                // A window lying off every monitor is assigned to the nearest one.
                return new Screen(MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST));
            }
            else
            {
                return new Screen((IntPtr)PRIMARY_MONITOR);
            }
        }
        #endregion

        private Rect m_WorkingArea = Rect.Empty;
        private Rect m_PixelWorkingArea = Rect.Empty;
        private Rect m_Bounds = Rect.Empty;
        private Rect m_PixelBounds = Rect.Empty;

        /// <summary>
        /// The pixel rectangles are filled first, and Bounds and WorkingArea are derived from them
        /// afterwards, so both forms describe the same monitor.
        /// </summary>
        internal Screen(IntPtr monitor)
        {
            m_hMonitor = monitor;

            // Without multi-monitor support, or for the sentinel handle, system metrics 0 and 1
            // give the screen width and height. The working area then equals the bounds, so the
            // taskbar is not excluded.
            if ((!s_MultiMonitorSupport) || (m_hMonitor == (IntPtr)PRIMARY_MONITOR))
            {
                m_DeviceName = "DISPLAY";
                m_IsPrimary = true;
                m_PixelBounds = new Rect(0, 0, GetSystemMetrics(0),
                                                    GetSystemMetrics(1));
                m_PixelWorkingArea = m_PixelBounds;
            }
            else
            {
                MONITORINFOEX mi = new MONITORINFOEX();
                // GetMonitorInfo reads cbSize to know how much of the structure to fill, so it is
                // set before the call.
                mi.cbSize = Marshal.SizeOf(mi);
                GetMonitorInfo(new HandleRef(this, m_hMonitor), mi);

                m_DeviceName = new String(mi.szDevice);
                // The name fills only part of the 32-character buffer, so trailing NUL characters
                // are trimmed off.
                m_DeviceName = m_DeviceName.TrimEnd((char)0);

                // The lowest bit of dwFlags marks the primary monitor.
                m_IsPrimary = ((mi.dwFlags & 1) != 0);

                RECT r = mi.rcMonitor;
                // RECT stores edges while Rect stores size; for example, Left 1920 and Right 3840
                // give X 1920 and width 1920.
                m_PixelBounds = new Rect(r.Left, r.Top, r.Right - r.Left,
                                                    r.Bottom - r.Top);

                r = mi.rcWork;
                m_PixelWorkingArea = new Rect(r.Left, r.Top, r.Right - r.Left,
                                                    r.Bottom - r.Top);
            }

            m_Bounds = ConvertFromDevicePixels(m_PixelBounds);
            m_WorkingArea = ConvertFromDevicePixels(m_PixelWorkingArea);
        }

        #region Properties...
        public string DeviceName
        {
            get
            {
                return m_DeviceName;
            }
        }

        public bool IsPrimary
        {
            get
            {
                return m_IsPrimary;
            }
        }

        public Rect Bounds
        {
            get
            {
                return m_Bounds;
            }
        }

        public Rect PixelBounds
        {
            get
            {
                return m_PixelBounds;
            }
        }

        public Rect WorkingArea
        {
            get
            {
                return m_WorkingArea;
            }
        }

        public Rect PixelWorkingArea
        {
            get
            {
                return m_PixelWorkingArea;
            }
        }

        /// <summary>
        /// Same value for every Screen, because the DPI is read once from the screen device context
        /// rather than per monitor.
        /// </summary>
        public int DpiX
        {
            get
            {
                return s_DpiX;
            }
        }

        public int DpiY
        {
            get
            {
                return s_DpiY;
            }
        }

        #endregion

        /// <summary>
        /// Two Screens are equal when they wrap the same monitor handle, so separate lookups of the
        /// same monitor compare equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj is Screen)
            {
                Screen screen = (Screen)obj;
                if (m_hMonitor == screen.m_hMonitor)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Hashes the monitor handle, as Equals compares it.
        /// </summary>
        public override int GetHashCode()
        {
            return m_hMonitor.GetHashCode();
        }

        /// <summary>
        /// Converts a point relative to the visual into screen pixels divided by the visual's
        /// device scale; for example, screen point (300, 150) at scale 1.5 gives (200, 100).
        /// </summary>
        public static Point PointToNormalizedScreen(Visual visual, Point relToVisual)
        {
            Point location;
            try
            {
                location = visual.PointToScreen(relToVisual);

                PresentationSource source = PresentationSource.FromVisual(visual);
                // M11 and M22 are the horizontal and vertical pixels-per-unit factors of the
                // target the visual is rendered into.
                double scaleX = source.CompositionTarget.TransformToDevice.M11;
                double scaleY = source.CompositionTarget.TransformToDevice.M22;

                return new Point(location.X / scaleX, location.Y / scaleY);
            }
            catch (InvalidOperationException)
            {
                // visual is not connected to a presentation source
                Window mainWindow = Application.Current.MainWindow;
                // Falls back to the main window's centre in screen coordinates, converted with the
                // desktop DPI, so callers still get a point.
                location = ConvertFromDevicePixels(mainWindow.PointToScreen(new Point(mainWindow.Width * 0.5, mainWindow.Height * 0.5)));
            }

            return location;
        }

        #region Dpi

        private static void InitDpi()
        {
            HandleRef hWnd = new HandleRef(null, IntPtr.Zero);
            // A null window handle gives the device context of the whole screen. It is released
            // right after both values are read.
            HandleRef hDC = new HandleRef(null, GetDC(hWnd));
            s_DpiX = GetDeviceCaps(hDC, 88);//LOGPIXELSX
            s_DpiY = GetDeviceCaps(hDC, 90);//LOGPIXELSY
            ReleaseDC(hWnd, hDC);
        }

        private static Rect ConvertFromDevicePixels(Rect rect)
        {
            // The two opposite corners are converted and the Rect is rebuilt from them, so
            // position and size scale together.
            Point p1 = ConvertFromDevicePixels(rect.TopLeft);
            Point p2 = ConvertFromDevicePixels(rect.BottomRight);
            return new Rect(p1, p2);
        }

        private static Rect ConvertToDevicePixels(Rect rect)
        {
            Point p1 = ConvertToDevicePixels(rect.TopLeft);
            Point p2 = ConvertToDevicePixels(rect.BottomRight);
            return new Rect(p1, p2);
        }

        private static Point ConvertFromDevicePixels(Point point)
        {
            // Converts pixels to units; at 120 DPI, a 1920-pixel X becomes 1920 * 96 / 120 = 1536.
            point.X = point.X * 96.0 / s_DpiX;
            point.Y = point.Y * 96.0 / s_DpiY;
            return point;
        }

        private static Point ConvertToDevicePixels(Point point)
        {
            // The inverse of the pixel-to-unit conversion; at 120 DPI, 1536 units become 1536 *
            // 120 / 96 = 1920 pixels.
            point.X = point.X * s_DpiX / 96.0;
            point.Y = point.Y * s_DpiY / 96.0;
            return point;
        }
        #endregion

        #region Screen Position
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Message codes for SHAppBarMessage. GetVirtualWorkArea sends only ABM_GETTASKBARPOS and
        /// ABM_GETSTATE.
        /// </summary>
        public enum ABMsg : int
        {
            ABM_NEW = 0,
            ABM_REMOVE = 1,
            ABM_QUERYPOS = 2,
            ABM_SETPOS = 3,
            ABM_GETSTATE = 4,
            ABM_GETTASKBARPOS = 5,
            ABM_ACTIVATE = 6,
            ABM_GETAUTOHIDEBAR = 7,
            ABM_SETAUTOHIDEBAR = 8,
            ABM_WINDOWPOSCHANGED = 9,
            ABM_SETSTATE = 10,
        }

        [Flags]
        public enum AppBarStates
        {
            AutoHide = 0x01,
            AlwaysOnTop = 0x02
        }

        public enum ABEdge : int
        {
            ABE_LEFT = 0,
            ABE_TOP = 1,
            ABE_RIGHT = 2,
            ABE_BOTTOM = 3,
        }

        /// <summary>
        /// cbSize is set before sending, and rc receives the taskbar rectangle in pixels from
        /// ABM_GETTASKBARPOS.
        /// </summary>
        public struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public bool lParam;
        }

        [DllImport("user32", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);


        [DllImport("shell32", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SHAppBarMessage(int dwMessage, ref APPBARDATA pData);


        /// <summary>
        /// Returns the monitor's bounds when the window lies wholly inside them. Otherwise it
        /// returns the virtual screen minus the taskbar's width or height on the side it sits.
        /// </summary>
        public static Rect GetVirtualWorkArea(Rect windowBoundsRect)
        {
            Screen screen = Screen.FromRect(windowBoundsRect);
            // Both rectangles are truncated to ints for Contains, so a window extending even one
            // unit past the monitor falls through to the virtual-screen path.
            Rectangle screenBounds = new Rectangle((int)screen.Bounds.Left, (int)screen.Bounds.Top, (int)screen.Bounds.Width, (int)screen.Bounds.Height);
            Rectangle windowBounds = new Rectangle((int)windowBoundsRect.Left, (int)windowBoundsRect.Top, (int)windowBoundsRect.Width, (int)windowBoundsRect.Height);

            if (screenBounds.Contains(windowBounds))
                return screen.Bounds;
            var workingArea = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            // If no taskbar window is found, the full virtual screen is returned unchanged.
            IntPtr hwnd = Screen.FindWindow(TaskBarName, null);
            if (hwnd == IntPtr.Zero)
                return workingArea;
            APPBARDATA abarData = new APPBARDATA();
            abarData.cbSize = Marshal.SizeOf((object)abarData);
            abarData.hWnd = hwnd;
            // ABM_GETTASKBARPOS fills the taskbar rectangle and ABM_GETSTATE returns its auto-hide
            // and always-on-top state.
            Screen.SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abarData);
            int state = (int)Screen.SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref abarData);
            // An auto-hidden taskbar is not subtracted, so the whole virtual screen is returned.
            if (Screen.IsAutoHide((Screen.AppBarStates)state))
                return workingArea;
            // The taskbar rectangle is in device pixels; the virtual area is in 96-DPI units.
            Rect taskBar = ConvertFromDevicePixels(new Rect(abarData.rc.Left, abarData.rc.Top, abarData.rc.Right - abarData.rc.Left, abarData.rc.Bottom - abarData.rc.Top));
            // The side is judged from the raw pixel rectangle, while the amounts subtracted come
            // from the converted taskBar.
            switch (Screen.GetEdge(abarData.rc))
            {
                case (int)ABEdge.ABE_LEFT:
                    // A left taskbar shifts the area right by its width; e.g. a 60-unit bar adds
                    // 60 to X and removes 60 from the width.
                    workingArea.X = workingArea.X + taskBar.Width;
                    workingArea.Width = workingArea.Width - taskBar.Width;
                    break;
                case (int)ABEdge.ABE_RIGHT:
                    // Right and bottom bars only shrink the size; the origin stays where it is.
                    workingArea.Width = workingArea.Width - taskBar.Width;
                    break;
                case (int)ABEdge.ABE_TOP:
                    workingArea.Y = workingArea.Y + taskBar.Height;
                    workingArea.Height = workingArea.Height - taskBar.Height;
                    break;
                case (int)ABEdge.ABE_BOTTOM:
                    workingArea.Height = workingArea.Height - taskBar.Height;
                    break;
            }
            return workingArea;
        }

        public static bool IsAutoHide(AppBarStates sHAppRes)
        {
            // Only the auto-hide bit matters; for example, state 3 (auto-hide plus always-on-top)
            // still counts as auto-hide.
            return (sHAppRes & AppBarStates.AutoHide) != 0x0;
        }

        /// <summary>
        /// Returns the ABEdge value of the side the rectangle lies on, judged only by its shape and
        /// position.
        /// </summary>
        public static int GetEdge(RECT rc)
        {
            int screenEdge = -1;
            // A rectangle whose top equals its left is taller than wide for left, e.g.
            // (0,0,60,1080), and wider than tall for top. Otherwise a top greater than the left
            // means bottom, e.g. (0,1040,1920,1080), and anything else means right.
            if (rc.Top == rc.Left && rc.Bottom > rc.Right)
                screenEdge = (int)ABEdge.ABE_LEFT;
            else if (rc.Top == rc.Left && rc.Bottom < rc.Right)
                screenEdge = (int)ABEdge.ABE_TOP;
            else if (rc.Top > rc.Left)
                screenEdge = (int)ABEdge.ABE_BOTTOM;
            else
                screenEdge = (int)ABEdge.ABE_RIGHT;
            return screenEdge;
        }
        #endregion
    }
}
