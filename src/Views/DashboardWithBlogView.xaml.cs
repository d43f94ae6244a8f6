using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class DashboardWithBlogView : UserControl
    {
        public DashboardWithBlogView()
        {
            InitializeComponent();
        }
    }
}
