/*
 * IdentityEmailEntryView code-behind; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class IdentityEmailEntryView : UserControl
    {
        public IdentityEmailEntryView()
        {
            InitializeComponent();
        }
    }
}
