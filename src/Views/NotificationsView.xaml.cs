/*
 * NotificationsView code-behind; it only builds the view from XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class NotificationsView : UserControl
    {
        public NotificationsView()
        {
            InitializeComponent();
        }
    }
}
