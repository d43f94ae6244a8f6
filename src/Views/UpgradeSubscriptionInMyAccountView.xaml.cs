/*
 * WPF user control code-behind; its constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class UpgradeSubscriptionInMyAccountView : UserControl
    {
        public UpgradeSubscriptionInMyAccountView()
        {
            InitializeComponent();
        }
    }
}
