/*
 * User control code-behind whose constructor just loads its XAML markup.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class VPNConnectionRulesView : UserControl
    {
        public VPNConnectionRulesView()
        {
            InitializeComponent();
        }
    }
}
