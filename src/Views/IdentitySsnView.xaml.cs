/*
 * IdentitySsnView code-behind; the constructor only loads the markup.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentitySsnView : UserControl
    {
        public IdentitySsnView()
        {
            InitializeComponent();
        }
    }
}
