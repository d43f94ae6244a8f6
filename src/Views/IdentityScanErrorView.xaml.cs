/*
 * IdentityScanErrorView code-behind; it only loads the XAML content.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityScanErrorView : UserControl
    {
        public IdentityScanErrorView()
        {
            InitializeComponent();
        }
    }
}
