/*
 * Backs the identity landing page by exposing license-derived flags for the view to bind to and
 * three commands. One command moves to the email step; the other two open an external page. Each
 * command logs an analytics event tagged with this page's telemetry root. The view model listens
 * to the license service only while it is the active page, subscribing in OnNavigatedTo and
 * unsubscribing in OnNavigatedFrom. The three flags are computed from the services on every get,
 * so a premium-state change only needs to re-raise their change notifications. Commands are
 * created lazily on first access and cached in their backing fields.
 */
using PelvaZo.Core.Enums;
using PelvaZo.Core.Interfaces;
using PelvaZo.Events;
using PelvaZo.Extensions;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows.Controls;

namespace PelvaZo.ViewModels
{
    public class IdentityDetailsViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        #region fields
        private readonly ILicenseService _licenseService;

        private readonly IEnvironmentService _environmentService;

        private readonly IAmplitudeService _amplitudeService;

        private readonly ICustomizationService _customizationService;

        private readonly ICartUrlService _cartUrlService;

        private readonly IOSFacilities _osFacilities;

        private readonly IIdentityNavigator _identityNavigator;

        private DelegateCommand<string> _getStartedCommand;

        private DelegateCommand<string> _buyNowCommand;

        private DelegateCommand<string> _goToMyAccountCommand;

        /// <summary>
        /// Prefix for every analytics Source value; the command's automation id is appended after a
        /// dot, so an id of "btnBuy" gives "pageIdentity.btnBuy".
        /// </summary>
        private readonly string _rootTelemetry = "pageIdentity";
        #endregion

        public IdentityDetailsViewModel(ILicenseService licenseService, IEnvironmentService environmentService, ICustomizationService customizationService, IAmplitudeService amplitudeService, ICartUrlService cartUrlService, IOSFacilities osFacilities, IIdentityNavigator identityNavigator)
        {
            _licenseService = licenseService;
            _environmentService = environmentService;
            _customizationService = customizationService;
            _amplitudeService = amplitudeService;
            _cartUrlService = cartUrlService;
            _osFacilities = osFacilities;
            _identityNavigator = identityNavigator;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The subscription exists only between OnNavigatedTo and OnNavigatedFrom, so the
            // license service stops calling this instance once the user leaves the page.
            _licenseService.LicenseStatePremiumChanged += OnLicenseStatePremiumChanged;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _licenseService.LicenseStatePremiumChanged -= OnLicenseStatePremiumChanged;
        }

        /// <summary>
        /// False tells the Prism region to remove this view after navigating away, so each visit
        /// builds a fresh instance and subscribes again.
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// True only when identity features are licensed and the main UI customizations include
        /// IdentityScanHidden; because &amp;&amp; short-circuits, the customization list is not
        /// read when identity features are absent.
        /// </summary>
        public bool HideIdentityScan => HasIdentityFeatures && _customizationService.GetCustomizations(CustomizableModule.MainUi).Contains(CustomizationType.IdentityScanHidden);

        public bool HasIdentityFeatures => _licenseService.HasIdentityFeatures;

        public bool HasPremiumFeatures => _licenseService.HasPremiumFeatures;

        public DelegateCommand<string> GetStartedCommand => _getStartedCommand ?? (_getStartedCommand = new DelegateCommand<string>(OnGetStartedCommand));

        public DelegateCommand<string> BuyNowCommand => _buyNowCommand ?? (_buyNowCommand = new DelegateCommand<string>(OnBuyNowCommand));

        public DelegateCommand<string> GoToMyAccountCommand => _goToMyAccountCommand ?? (_goToMyAccountCommand = new DelegateCommand<string>(OnGoToMyAccountCommand));

        /// <summary>
        /// The new state value is ignored and all three flags are re-raised, because none of them
        /// is stored; HideIdentityScan depends on HasIdentityFeatures and so can change along with
        /// it.
        /// </summary>
        private void OnLicenseStatePremiumChanged(Draberia.Protection.Interop._LicenseStateEnum licenseState)
        {
            RaisePropertyChanged(nameof(HasPremiumFeatures));
            RaisePropertyChanged(nameof(HasIdentityFeatures));
            RaisePropertyChanged(nameof(HideIdentityScan));
        }

        /// <summary>
        /// Navigates to the email entry step first, then logs the start event with a source built
        /// from the telemetry root and the clicked element's automation id.
        /// </summary>
        private void OnGetStartedCommand(string automationId)
        {
            _identityNavigator.NavigateIdentityPage(IdentityPage.Email);

            _amplitudeService.AddEvent("Start DFPVerification", new AmplitudeEventProperties
            {
                Source = _rootTelemetry + "." + automationId
            });
        }

        private void OnBuyNowCommand(string automationId)
        {
            string url;
            string eventName;

            // Premium holders get an upgrade target: the license's own UpgradeLink when it is
            // non-empty, otherwise a cart URL built for the identity upgrade. Everyone else gets
            // the app purchase cart, and the event name records which branch ran.
            if (_licenseService.HasPremiumFeatures)
            {
                url = !string.IsNullOrEmpty(_licenseService.UpgradeLink) ? _licenseService.UpgradeLink : _cartUrlService.BuildBuyIdentityUrl("mb5-identity-upgrade");
                eventName = "Launch Upgrade";
            }
            else
            {
                url = _cartUrlService.BuildBuyAppUrl("mb5-identity-buynow");
                eventName = "Launch Cart";
            }
            
            // new Uri throws UriFormatException when url is not an absolute URI; in that case the
            // event below is not logged.
            _osFacilities.OpenUrl(new Uri(url));

            _amplitudeService.AddEvent(eventName, new AmplitudeEventProperties
            {
                Source = _rootTelemetry + "." + automationId,
                Url = url
            });
        }

        private void OnGoToMyAccountCommand(string automationId)
        {
            // Opens the account page address taken from the environment settings and logs it with
            // the same Source format plus the URL that was opened.
            var url = _environmentService.MyAccountURL;
            _osFacilities.OpenUrl(new Uri(url));

            _amplitudeService.AddEvent("Launch MyAccount", new AmplitudeEventProperties
            {
                Source = _rootTelemetry + "." + automationId,
                Url = url
            });
        }
    }
}
