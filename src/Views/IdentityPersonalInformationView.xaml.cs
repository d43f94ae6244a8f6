/*
 * IdentityPersonalInformationView code-behind; the constructor only initializes the XAML layout.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityPersonalInformationView : UserControl
    {
        public IdentityPersonalInformationView()
        {
            InitializeComponent();
        }
    }
}
