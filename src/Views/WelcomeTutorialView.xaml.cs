/*
 * User control code-behind; the constructor does nothing but load XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class WelcomeTutorialView : UserControl
    {
        public WelcomeTutorialView()
        {
            InitializeComponent();
        }
    }
}
