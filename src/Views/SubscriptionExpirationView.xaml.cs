/*
 * WPF user control code-behind; its constructor just loads the XAML markup.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class SubscriptionExpirationView : UserControl
    {
        public SubscriptionExpirationView()
        {
            InitializeComponent();
        }
    }
}
