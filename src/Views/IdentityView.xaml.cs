/*
 * IdentityView code-behind; the constructor only initializes the XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityView : UserControl
    {
        public IdentityView()
        {
            InitializeComponent();
        }
    }
}
