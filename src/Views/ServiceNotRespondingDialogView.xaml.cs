/*
 * ServiceNotRespondingDialogView code-behind; the constructor only builds the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class ServiceNotRespondingDialogView : UserControl
    {
        public ServiceNotRespondingDialogView()
        {
            InitializeComponent();
        }
    }
}
