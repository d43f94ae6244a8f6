/*
 * IdentityScanInProgressView code-behind; the constructor does nothing but initialize its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityScanInProgressView : UserControl
    {
        public IdentityScanInProgressView()
        {
            InitializeComponent();
        }
    }
}
