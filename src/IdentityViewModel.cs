/*
 * Entry point of the identity section: on arrival it logs the license's identity status, tells the
 * navigator the section opened, and lets the navigator choose the page. A preferred page from the
 * navigation parameters is used when one is supplied. On leaving it logs the close, notifies the
 * navigator and clears the identity region.
 */
using PelvaZo.Core.Enums;
using PelvaZo.Extensions;
using PelvaZo.Models.Identity;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using Prism.Mvvm;
using Prism.Regions;

namespace PelvaZo.ViewModels
{
    public class IdentityViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IRegionManager _regionManager;
        private readonly ILicenseService _licenseService;
        private readonly IAmplitudeService _amplitudeService;
        private readonly IIdentityNavigator _identityNavigator;

        public IdentityViewModel(IRegionManager regionManager, ILicenseService licenseService, IAmplitudeService amplitudeService, IIdentityNavigator identityNavigator)
        {
            _regionManager = regionManager;
            _licenseService = licenseService;
            _amplitudeService = amplitudeService;
            _identityNavigator = identityNavigator;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _amplitudeService.AddEvent("Show Identity", new AmplitudeEventProperties() { IdtpStatus = _licenseService.IdentityStatus.ToString() });
            // Called before HandleIdentityNavigation, so the navigator knows the section is open
            // when it picks a page.
            _identityNavigator.IdentityOpened();

            // Comparing with true treats a null context, null parameters or a missing key alike
            // and falls back to the navigator's default choice.
            if (navigationContext?.Parameters?.TryGetValue(PageNavigationParamKeys.PreferredPage, out IdentityPage preferredPage) == true)
            {
                _identityNavigator.HandleIdentityNavigation(preferredPage);
            }
            else
            {
                _identityNavigator.HandleIdentityNavigation();
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Allow this ViewModel instance to be part of the Region
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _amplitudeService.AddEvent("Close Identity");
            _identityNavigator.IdentityClosed();
            // Removes the active identity page so it is not left in the region after the section
            // closes.
            _regionManager.RemoveActiveViewByRegionName(RegionNames.IdentityRegion);

        }

        public bool KeepAlive => false;
    }
}
