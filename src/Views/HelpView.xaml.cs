/*
 * HelpView code-behind; the constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class HelpView : UserControl
    {
        public HelpView()
        {
            InitializeComponent();
        }
    }
}
