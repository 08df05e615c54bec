/*
 * Implements a window whose template supplies its title bar and its minimize, maximize and close
 * buttons. OnApplyTemplate wires those parts to window actions. OnSourceInitialized hooks the
 * Win32 message stream, and WmGetMinMaxInfo sets the maximized size and position. The title bar's
 * mouse handlers drag the window and toggle maximize on double-click. Pressing on a maximized
 * window's title bar and then moving restores the window under the cursor. OnClosed removes the
 * hook added when the source was initialized.
 */
namespace Forooshgah.CustomControl
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;

    [TemplatePart(Name = PART_TitleBar, Type = typeof(UIElement))]
    [TemplatePart(Name = "MinimizeButton", Type = typeof(Button))]
    [TemplatePart(Name = "CloseButton", Type = typeof(Button))]
    public class CustomWindow : Window
    {
        private const string PART_TitleBar = "PART_TitleBar";
        private const string PART_MinimizeButton = "MinimizeButton";
        private const string PART_MaximizeButton = "MaximizeButton";
        private const string PART_CloseButton = "CloseButton";
        /// <summary>
        /// Each window keeps its own source, and OnClosed unhooks it.
        /// </summary>
        private HwndSource _source;
        /// <summary>
        /// Static, so every CustomWindow shares it. A press on any maximized window's title bar
        /// arms it, and any release clears it.
        /// </summary>
        private static bool s_restoreIfMove;

        /// <summary>
        /// The template must contain all four named parts with the right types; if one is missing,
        /// the `as` cast gives null and the next line throws.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Minimize
            var minimizeButton = GetTemplateChild(PART_MinimizeButton) as Button;
            minimizeButton.Click += (s, e) => { this.WindowState = WindowState.Minimized; };

            // Maximize
            var maximizeButton = GetTemplateChild(PART_MaximizeButton) as Button;
            maximizeButton.Click += (s, e) => { SwitchWindowState(); };

            // Close
            var closeButton = GetTemplateChild(PART_CloseButton) as Button;
            closeButton.Click += (s, e) => { Close(); };

            // Drag Window
            var titleBar = GetTemplateChild(PART_TitleBar) as UIElement;
            titleBar.PreviewMouseLeftButtonDown += Rectangle_PreviewMouseLeftButtonDown;
            titleBar.PreviewMouseLeftButtonUp += Rectangle_PreviewMouseLeftButtonUp;
            titleBar.PreviewMouseMove += Rectangle_PreviewMouseMove;
        }


        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The window handle exists by this point, so the HwndSource can be obtained and
            // hooked.
            _source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (_source != null)
            {
                _source.AddHook(HwndHandler);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_source != null)
            {
                // Removes the same static handler added in OnSourceInitialized.
                _source.RemoveHook(HwndHandler);
            }
            base.OnClosed(e);
        }



        private const int WM_GETMINMAXINFO = 0x24;

        /// <summary>
        /// The field order must match the Win32 MINMAXINFO layout, because the struct is read from
        /// and written back to lParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// A class, so it is passed to GetMonitorInfo by reference; cbSize is preset because the
        /// API reads it to learn the structure size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        private enum MonitorOptions : uint
        {
            MONITOR_DEFAULTTONULL = 0x00000000,
            MONITOR_DEFAULTTOPRIMARY = 0x00000001,
            MONITOR_DEFAULTTONEAREST = 0x00000002,
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public readonly int Left;
            public readonly int Top;
            public readonly int Right;
            public readonly int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.Left = left;
                this.Top = top;
                this.Right = right;
                this.Bottom = bottom;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        [DllImport("user32")]
        private static extern bool GetCursorPos(out POINT lpPoint);
        [DllImport("user32", SetLastError = true)]
        private static extern IntPtr MonitorFromPoint(POINT pt, MonitorOptions dwFlags);
        [DllImport("user32")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("user32", EntryPoint = "SetForegroundWindow", ExactSpelling = true)]

        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DebuggerStepThrough]
        private static IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            

            switch (msg)
            {
                case WM_GETMINMAXINFO:
                    {
                        WmGetMinMaxInfo(hwnd, lparam);
                    }



                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The monitor is chosen from the cursor position, not the window position.
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            POINT lMousePosition;
            GetCursorPos(out lMousePosition);

            // Point (0,0) lies on the primary monitor, and DEFAULTTOPRIMARY returns that monitor
            // in any case.
            var lPrimaryScreen = MonitorFromPoint(new POINT(0, 0), MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            var lPrimaryScreenInfo = new MONITORINFO();
            // If the monitor info can't be read, lParam is left unchanged and the system's default
            // maximize size applies.
            if (!GetMonitorInfo(lPrimaryScreen, lPrimaryScreenInfo))
                return;

            var lCurrentScreen = MonitorFromPoint(lMousePosition, MonitorOptions.MONITOR_DEFAULTTONEAREST);

            // The struct is copied out of lParam, edited, and then copied back in place by
            // StructureToPtr.
            var lMmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            if (lPrimaryScreen.Equals(lCurrentScreen) == true)
            {
                // Over the primary monitor, the window fills its work area: a 1920x1080 screen
                // with a 40-pixel taskbar at the bottom gives position (0,0) and size 1920x1040.
                lMmi.ptMaxPosition.X = lPrimaryScreenInfo.rcWork.Left;
                lMmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcWork.Top;
                lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcWork.Right - lPrimaryScreenInfo.rcWork.Left;
                lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcWork.Bottom - lPrimaryScreenInfo.rcWork.Top;
            }
            else
            {
                // Over any other monitor, the window is given the primary monitor's full bounds,
                // taskbar area included.
                lMmi.ptMaxPosition.X = lPrimaryScreenInfo.rcMonitor.Left;
                lMmi.ptMaxPosition.Y = lPrimaryScreenInfo.rcMonitor.Top;
                lMmi.ptMaxSize.X = lPrimaryScreenInfo.rcMonitor.Right - lPrimaryScreenInfo.rcMonitor.Left;
                lMmi.ptMaxSize.Y = lPrimaryScreenInfo.rcMonitor.Bottom - lPrimaryScreenInfo.rcMonitor.Top;
            }

            Marshal.StructureToPtr(lMmi, lParam, true);
        }

        private void SwitchWindowState()
        {
            // Any state other than Normal, Minimized included, switches to Normal.
            this.WindowState = this.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
        }

        private void Rectangle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles maximize and starts no drag.
            if (e.ClickCount == 2)
            {
                SwitchWindowState();
                return;
            }

            // A maximized window is not dragged yet; the flag makes the next move over the title
            // bar restore it first.
            if (WindowState == WindowState.Maximized)
            {
                s_restoreIfMove = true;
                return;
            }
           
                // DragMove keeps control until the button is released.
                this.DragMove();

        }

        private static void Rectangle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            s_restoreIfMove = false;
        }

        private void Rectangle_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (s_restoreIfMove)
            {
                s_restoreIfMove = false;

                // Keeps the cursor at the same relative spot on the restored window: at x=960 on a
                // 1920-wide window with a restore width of 800, the ratio is 0.5 and the offset is
                // 400.
                double percentHorizontal = e.GetPosition(this).X / ActualWidth;
                double targetHorizontal = RestoreBounds.Width * percentHorizontal;

                double percentVertical = e.GetPosition(this).Y / ActualHeight;
                double targetVertical = RestoreBounds.Height * percentVertical;

                this.WindowState = WindowState.Normal;

                POINT lMousePosition;
                GetCursorPos(out lMousePosition);

                // The window is placed so the cursor sits at that offset from its top-left corner.
                this.Left = lMousePosition.X - targetHorizontal;
                this.Top = lMousePosition.Y - targetVertical;

                // The drag continues only while the button is still held.
                if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                    DragMove();
            }
        }
    }
}
