/*
 * Shows a scan report category with no findings. The header, description and details arrive as
 * navigation parameters and are copied into properties that raise change notifications.
 */
using Prism.Mvvm;
using Prism.Regions;

namespace PelvaZo.ViewModels
{
    /// <summary>
    /// The "nothing found" page of a scan report category; its texts come with the navigation.
    /// </summary>
    public class IdentityCategoryResultsNotFoundViewModel : BindableBase, INavigationAware
    {
        private string _header;
        private string _description;
        private string _details;

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing parameter leaves the property null rather than throwing.
            Header = navigationContext.Parameters.GetValue<string>("header");
            Description = navigationContext.Parameters.GetValue<string>("description");
            Details = navigationContext.Parameters.GetValue<string>("details");
        }

        /// <summary>
        /// The instance is reused, so each navigation overwrites all three texts, including with
        /// null when a key is missing.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the value actually changes.
        /// </summary>
        public string Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string Details
        {
            get => _details;
            set => SetProperty(ref _details, value);
        }
    }
}
