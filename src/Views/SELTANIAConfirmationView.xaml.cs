/*
 * SELTANIAConfirmationView code-behind; the constructor does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class SELTANIAConfirmationView : UserControl
    {
        public SELTANIAConfirmationView()
        {
            InitializeComponent();
        }
    }
}
