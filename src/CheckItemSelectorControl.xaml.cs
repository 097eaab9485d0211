/*
 * Offers three buttons and reports the chosen disc type through SelectItemEvent, either Ultra_HD,
 * B or _3D.
 */
using System.Windows;
using System.Windows.Controls;

namespace UHDBDCheckTool
{
    /// <summary>
    /// CheckItemSelectorControl.xaml 的交互逻辑
    /// </summary>
    public partial class CheckItemSelectorControl : UserControl
    {
        public SelectItemEventHandle SelectItemEvent = null;
        public CheckItemSelectorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With no handler assigned, clicks do nothing. Buttons are matched by reference against
        /// the named XAML fields, and a sender that matches none of them is ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if(SelectItemEvent == null)
            {
                return;
            }
            Button OnClickBtn = sender as Button;
            if(OnClickBtn == ultra)
            {
                //ultra
                SelectItemEvent(CheckItemControlEnum.Ultra_HD);
            }
            else if(OnClickBtn == b)
            {
                //Bluray
                SelectItemEvent(CheckItemControlEnum.B);
            }
            else if(OnClickBtn == _3d)
            {
                //3D
                SelectItemEvent(CheckItemControlEnum._3D);
            }
        }
    }
}
