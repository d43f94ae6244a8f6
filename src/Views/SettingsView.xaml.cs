/*
 * SettingsView code-behind; it only loads the view's XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
