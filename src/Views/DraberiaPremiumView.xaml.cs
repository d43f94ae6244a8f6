/*
 * DraberiaPremiumView code-behind; it only builds the view from XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class DraberiaPremiumView : UserControl
    {
        public DraberiaPremiumView()
        {
            InitializeComponent();
        }
    }
}
