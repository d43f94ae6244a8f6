/*
 * ClaimTrialTipsWindowView code-behind; it only initializes the layout defined in XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class ClaimTrialTipsWindowView : UserControl
    {
        public ClaimTrialTipsWindowView()
        {
            InitializeComponent();
        }
    }
}
