using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class DashboardTeamsView : UserControl
    {
        public DashboardTeamsView()
        {
            InitializeComponent();
        }
    }
}
