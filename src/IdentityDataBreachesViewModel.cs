/*
 * View model for the data breaches page. It reads DataBreaches from the cache's current scan
 * results on every access instead of holding a copy.
 */
using PelvaZo.Models.Identity;
using PelvaZo.Services;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;

namespace PelvaZo.ViewModels
{
    /// <summary>
    /// Detail view for data breach findings, read from the cache on each binding.
    /// </summary>
    public class IdentityDataBreachesViewModel : BindableBase, INavigationAware
    {
        private readonly IIdentityCacheService _identityCacheService;

        public IdentityDataBreachesViewModel(IIdentityCacheService identityCacheService)
        {
            _identityCacheService = identityCacheService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Tells the binding to read again, because the cached results may be newer than when
            // the view was last shown.
            RaisePropertyChanged(nameof(DataBreaches));
        }

        /// <summary>
        /// True, so Prism reuses this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Null when the results hold no data breaches list.
        /// </summary>
        public List<DataBreachViewModel> DataBreaches => _identityCacheService.IdentityScanResults.DataBreaches;
    }
}
