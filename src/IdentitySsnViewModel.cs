/*
 * Exposes the cached SSN results for the SSN detail view; its navigation callbacks take no action,
 * so the list is read from the cache on each property access.
 */
using PelvaZo.Core.Identity;
using PelvaZo.Models.Identity;
using PelvaZo.Services;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;

namespace PelvaZo.ViewModels
{
    public class IdentitySsnViewModel : BindableBase, INavigationAware
    {
        private readonly IIdentityCacheService _identityCacheService;

        public IdentitySsnViewModel(IIdentityCacheService identityCacheService)
        {
            _identityCacheService = identityCacheService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Allow this ViewModel instance to be part of the Region
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// No null check on the scan results, so this assumes the cache holds results whenever the
        /// view binds.
        /// </summary>
        public List<PersonalInformationItemViewModel> Ssns => _identityCacheService.IdentityScanResults.Ssns;
    }
}
