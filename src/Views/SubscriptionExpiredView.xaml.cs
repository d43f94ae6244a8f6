/*
 * WPF user control; the constructor does nothing but load its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class SubscriptionExpiredView : UserControl
    {
        public SubscriptionExpiredView()
        {
            InitializeComponent();
        }
    }
}
