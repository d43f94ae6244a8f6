/*
 * DashboardView code-behind; KeepAlive false has Prism discard the view once it is deactivated.
 */
using System.Windows.Controls;
using Prism.Regions;

namespace PelvaZo.Views
{
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
