/*
 * IdentityDetailsView code-behind; it only initializes the XAML content.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityDetailsView : UserControl
    {
        public IdentityDetailsView()
        {
            InitializeComponent();
        }
    }
}
