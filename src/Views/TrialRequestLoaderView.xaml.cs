/*
 * WPF user control; its constructor only calls InitializeComponent to load markup.
 */
using System.Windows.Controls;

namespace PelvaZo.Views
{
    public partial class TrialRequestLoaderView : UserControl
    {
        public TrialRequestLoaderView()
        {
            InitializeComponent();
        }
    }
}
