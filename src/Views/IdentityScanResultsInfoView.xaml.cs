/*
 * IdentityScanResultsInfoView code-behind; the constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityScanResultsInfoView : UserControl
    {
        public IdentityScanResultsInfoView()
        {
            InitializeComponent();
        }
    }
}
