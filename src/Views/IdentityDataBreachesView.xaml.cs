/*
 * IdentityDataBreachesView code-behind; the constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityDataBreachesView : UserControl
    {
        public IdentityDataBreachesView()
        {
            InitializeComponent();
        }
    }
}
