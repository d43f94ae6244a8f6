/*
 * IdentityCategoryResultsNotFoundView code-behind; the constructor does nothing beyond
 * initializing its XAML.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityCategoryResultsNotFoundView : UserControl
    {
        public IdentityCategoryResultsNotFoundView()
        {
            InitializeComponent();
        }
    }
}
