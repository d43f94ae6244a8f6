/*
 * LearnView code-behind; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class LearnView : UserControl
    {
        public LearnView()
        {
            InitializeComponent();
        }
    }
}
