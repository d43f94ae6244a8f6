/*
 * CheckForUpdatesView code-behind, limited to loading its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class CheckForUpdatesView : UserControl
    {
        public CheckForUpdatesView()
        {
            InitializeComponent();
        }
    }
}
