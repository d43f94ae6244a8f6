/*
 * ActivateSubscriptionView code-behind; construction just loads the markup defined in XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class ActivateSubscriptionView : UserControl
    {
        public ActivateSubscriptionView()
        {
            InitializeComponent();
        }
    }
}
