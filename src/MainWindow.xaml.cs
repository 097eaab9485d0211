/*
 * Hosts one content area that switches between the format selector and the check list, and both
 * report choices through a single handler. The check manager starts when the window is built and
 * shuts down when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Resources;

namespace UHDBDCheckTool
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : CustomWindowBase
    {
        private CheckManager _checkManager = new CheckManager();
        /// <summary>
        /// Both controls are created once for the window's lifetime, so switching reuses them
        /// rather than rebuilding them.
        /// </summary>
        private CheckItemSelectorControl _selectorControl = new CheckItemSelectorControl();
        private CheckItemControl _checkItemControl = new CheckItemControl();
        public MainWindow()
        {
            InitializeComponent();
            _checkManager.Start();
            // Sharing one handler gives a selector pick and the list's Back the same path.
            _selectorControl.SelectItemEvent = OnSelectItem;
            _checkItemControl.SelectItemEvent = OnSelectItem;
            content.Content = _selectorControl;
        }

        /// <summary>
        /// A format shows its check list; None, from the list's Back button, shows the format
        /// choice again and keeps the rows.
        /// </summary>
        private void OnSelectItem(CheckItemControlEnum item)
        {
            // Set on every call, None included, before the content is swapped.
            _checkItemControl.CurItem = item;
            if (item == CheckItemControlEnum.None)
            {
                content.Content = _selectorControl;
            }
            else
            {
                content.Content = _checkItemControl;
            }
        }

        private void DesktopClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DesktopMinimum_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Paired with Start in the constructor and called before the base close handling runs.
            _checkManager.ShutDown();
            base.OnClosed(e);
        }

    }
}
