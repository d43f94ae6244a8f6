/*
 * IdentityVerifyEmailView code-behind; it only builds the view from XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityVerifyEmailView : UserControl
    {
        public IdentityVerifyEmailView()
        {
            InitializeComponent();
        }
    }
}
