/*
 * WPF user control; the constructor only loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class UpgradeToPremiumView : UserControl
    {
        public UpgradeToPremiumView()
        {
            InitializeComponent();
        }
    }
}
