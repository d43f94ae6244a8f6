using System.Windows.Controls;
using PelvaZo.ViewModels;

namespace PelvaZo.Views
{
    /// <summary>
    /// The card updates its score when loaded and drops its subscriptions when unloaded.
    /// </summary>
    public partial class SecurityAdvisorCardView : UserControl
    {
        public SecurityAdvisorCardView()
        {
            InitializeComponent();
            Loaded += (_, _) => (DataContext as SecurityAdvisorCardViewModel)?.UpdateScoreCommand.Execute();
            Unloaded += (_, _) => (DataContext as SecurityAdvisorCardViewModel)?.UnsubscribeServicesCommand.Execute();
        }
    }
}
