/*
 * WPF user control; its constructor only loads the layout from XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class WelcomeToMb5View : UserControl
    {
        public WelcomeToMb5View()
        {
            InitializeComponent();
        }
    }
}
