/*
 * User control code-behind whose constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class TrialExpirationView : UserControl
    {
        public TrialExpirationView()
        {
            InitializeComponent();
        }
    }
}
