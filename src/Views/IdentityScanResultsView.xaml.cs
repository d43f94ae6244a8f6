/*
 * IdentityScanResultsView code-behind; it only initializes its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityScanResultsView : UserControl
    {
        public IdentityScanResultsView()
        {
            InitializeComponent();
        }
    }
}
