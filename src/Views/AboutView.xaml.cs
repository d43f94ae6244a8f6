/*
 * Code-behind for AboutView; it only builds the view from its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
