/*
 * IdentityAccountsView code-behind; the constructor only builds its markup.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityAccountsView : UserControl
    {
        public IdentityAccountsView()
        {
            InitializeComponent();
        }
    }
}
