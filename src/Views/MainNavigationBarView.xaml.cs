/*
 * MainNavigationBarView code-behind; it only initializes the XAML layout.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class MainNavigationBarView : UserControl
    {
        public MainNavigationBarView()
        {
            InitializeComponent();
        }
    }
}
