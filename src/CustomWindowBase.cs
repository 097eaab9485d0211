using System;
using System.Windows;
using System.Windows.Input;

namespace UHDBDCheckTool
{
    /// <summary>
    /// Base of windows that draw their own title bar: there is no system title bar, and the header
    /// handlers drag the window by the header, keeping it inside the work area.
    /// </summary>
    public class CustomWindowBase : Window
    {
        #region Variable
        // Where in the window the header was pressed, in WPF units.
        private Point _pressedPoint;
        #endregion
        #region Construction
        public CustomWindowBase()
        {
            WindowStyle = WindowStyle.None;
        }
        #endregion
        #region Header
        protected void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPoint = e.GetPosition(this);
            (sender as UIElement).CaptureMouse();
        }

        /// <summary>
        /// Moves the window by as much as the mouse has left the pressed point, both in screen
        /// units, so the pressed point stays under the mouse.
        /// </summary>
        protected void Header_MouseMove(object sender, MouseEventArgs e)
        {
            if (!(sender as UIElement).IsMouseCaptured)
            {
                return;
            }
            Point mouse = Screen.PointToNormalizedScreen(this, e.GetPosition(this));
            Point pressed = Screen.PointToNormalizedScreen(this, _pressedPoint);
            double left = Left + mouse.X - pressed.X;
            double top = Top + mouse.Y - pressed.Y;
            Rect workArea = Screen.GetVirtualWorkArea(new Rect(left, top, ActualWidth, ActualHeight));
            Left = Math.Max(workArea.Left, Math.Min(left, workArea.Right - ActualWidth));
            Top = Math.Max(workArea.Top, Math.Min(top, workArea.Bottom - ActualHeight));
        }

        protected void Header_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as UIElement).ReleaseMouseCapture();
        }
        #endregion
    }
}
