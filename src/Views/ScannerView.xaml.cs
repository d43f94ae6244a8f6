/*
 * ScannerView code-behind; it only initializes the XAML content.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class ScannerView : UserControl
    {
        public ScannerView()
        {
            InitializeComponent();
        }
    }
}
