/*
 * View model for the identity accounts page. It keeps no copy of the data: every read of Accounts
 * goes to the cache's current scan results.
 */
using PelvaZo.Models.Identity;
using PelvaZo.Services;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;

namespace PelvaZo.ViewModels
{
    /// <summary>
    /// Detail view for the accounts found, read from the cache on each binding.
    /// </summary>
    public class IdentityAccountsViewModel : BindableBase, INavigationAware
    {
        private readonly IIdentityCacheService _identityCacheService;

        public IdentityAccountsViewModel(IIdentityCacheService identityCacheService)
        {
            _identityCacheService = identityCacheService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The results may have changed since the view was last shown, so the binding is told
            // to read Accounts again.
            RaisePropertyChanged(nameof(Accounts));
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance whenever the region navigates to this
        /// view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Null when the results hold no accounts list.
        /// </summary>
        public List<AccountViewModel> Accounts => _identityCacheService.IdentityScanResults.Accounts;
    }
}
