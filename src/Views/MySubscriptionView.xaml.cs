/*
 * MySubscriptionView code-behind; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class MySubscriptionView : UserControl
    {
        public MySubscriptionView()
        {
            InitializeComponent();
        }
    }
}
