/*
 * WPF user control code-behind; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class TrustedAdvisorTrialEndedView : UserControl
    {
        public TrustedAdvisorTrialEndedView()
        {
            InitializeComponent();
        }
    }
}
