/*
 * User control whose constructor does nothing but load its XAML layout.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class TrustedAdvisorView : UserControl
    {
        public TrustedAdvisorView()
        {
            InitializeComponent();
        }
    }
}
