/*
 * Drives an upsell dialog shown as a secondary modal. On each navigation it reads a customization
 * flag and the navigation parameters, which choose the translation keys for its title and
 * descriptions. Its commands open a cart URL and close the modal, or ask for a trial loader modal,
 * or close the modal. OnNavigatedTo and OnNavigatedFrom pair a license-change subscription and
 * show/close telemetry events. KeepAlive is false, so Prism drops the instance once it is
 * navigated away from and state lasts for one showing.
 */
using Draberia.Protection.Interop;
using PelvaZo.Core.Interfaces;
using PelvaZo.Enums;
using PelvaZo.Events;
using PelvaZo.Extensions;
using PelvaZo.Services;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Linq;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.ViewModels
{
    public class UpgradeToPremiumViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        #region Fields
        private readonly ILicenseService _licenseService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IOSFacilities _osFacilities;
        private readonly ICartUrlService _cartUrlService;
        private readonly IAmplitudeService _amplitudeService;
        private readonly ICustomizationService _customizationService;

        private DelegateCommand<string> _buyCommand;
        private DelegateCommand<string> _tryPremiumCommand;
        private DelegateCommand<string> _tryPremiumPlusCommand;
        private DelegateCommand<string> _closeCommand;

        /// <summary>
        /// Both flags are set only in OnNavigatedTo; _isTeams holds when the LegacyUpsell
        /// customization is present.
        /// </summary>
        private bool _isPremiumFeature;
        private bool _isTeams;
        /// <summary>
        /// Telemetry root used as event Content, as the middle segment of the cart Source and as
        /// navigationSource for the trial loader.
        /// </summary>
        private readonly string _rootTelemetry = "dialogUpgradeToPremium";
        private string _navigationSource = string.Empty;
        #endregion

        #region Constructors

        public UpgradeToPremiumViewModel(
            ILicenseService licenseService,
            IEventAggregator eventAggregator, IOSFacilities osFacilities,
            ICartUrlService cartUrlService, IAmplitudeService amplitudeService,
            ICustomizationService customizationService)
        {
            _licenseService = licenseService;
            _eventAggregator = eventAggregator;
            _osFacilities = osFacilities;
            _cartUrlService = cartUrlService;
            _amplitudeService = amplitudeService;
            _customizationService = customizationService;
        }

        #endregion

        #region Navigation events implementation

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // _isTeams must be set before the text properties are raised below, since they branch
            // on it first.
            _isTeams = _customizationService.GetCustomizations(CustomizableModule.UpgradeToPremium)
                .Contains(CustomizationType.LegacyUpsell);
            // Comparing with true turns a null result, from a missing context or parameters, into
            // false.
            IsPremiumFeature = navigationContext?.Parameters?.GetValue<bool>("isPremiumFeature") == true;
            // Stays null when the context or its parameters are null, and then shows up as an
            // empty segment in the cart Source string.
            _navigationSource = navigationContext?.Parameters?.GetValue<string>("navigationSource");

            // Added on every OnNavigatedTo and removed in OnNavigatedFrom, so the two calls must
            // stay paired to avoid duplicate handlers.
            _licenseService.LicenseStatePremiumChanged += OnLicenseStatePremiumChanged;

            _amplitudeService.AddEvent("Show InAppDialog", new() { Content = _rootTelemetry });
            
            // The text properties are computed, so bindings see the new fields only after these
            // notifications.
            RaisePropertyChanged(nameof(UpsellTitle));
            RaisePropertyChanged(nameof(UpsellBuyDescription));
            RaisePropertyChanged(nameof(UpsellPremiumDescription));
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _licenseService.LicenseStatePremiumChanged -= OnLicenseStatePremiumChanged;
            _amplitudeService.AddEvent("Close InAppDialog", new() { Content = _rootTelemetry });
        }
        #endregion

        #region Properties
        public bool KeepAlive => false;

        /// <summary>
        /// Refreshed by OnLicenseStatePremiumChanged whenever the premium license state changes.
        /// </summary>
        public bool TrialExpired => !_licenseService.PremiumTrialAvailable;

        public bool IsPremiumFeature
        {
            get { return _isPremiumFeature; }
            set { SetProperty(ref _isPremiumFeature, value); }
        }

        /// <summary>
        /// The teams text takes priority; otherwise IsPremiumFeature chooses between them, so
        /// _isTeams false and IsPremiumFeature false give "UpsellPremiumPlusTitle".
        /// </summary>
        public string UpsellTitle => _isTeams
            ? TranslationService.GetValue("UpsellTeamsTitle")
            : TranslationService.GetValue(IsPremiumFeature ? "UpsellPremiumTitle" : "UpsellPremiumPlusTitle");

        public string UpsellBuyDescription => _isTeams 
            ? TranslationService.GetValue("UpsellBuyTeamsDescription")
            : TranslationService.GetValue("UpsellBuyPremiumDescription");

        public string UpsellPremiumDescription => _isTeams
            ? TranslationService.GetValue("UpsellTeamsTrialAvailableDescription")
            : IsPremiumFeature
                ? TranslationService.GetValue("UpsellPremiumDescription")
                : TranslationService.GetValue("UpsellPremiumPlusDescription");
        #endregion
        #region Commands

        public DelegateCommand<string> BuyCommand => _buyCommand ?? (_buyCommand = new DelegateCommand<string>(ExecuteBuyCommand));

        public DelegateCommand<string> TryPremiumCommand => _tryPremiumCommand ?? (_tryPremiumCommand = new DelegateCommand<string>(ExecuteTryPremiumCommand));

        public DelegateCommand<string> TryPremiumPlusCommand => _tryPremiumPlusCommand ?? (_tryPremiumPlusCommand = new DelegateCommand<string>(ExecuteTryPremiumPlusCommand));

        public DelegateCommand<string> CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand<string>(ExecuteCloseCommand));

        /// <summary>
        /// With navigationSource "cardTrustedAdvisor" and automationId "btnBuy", the logged Source
        /// is "cardTrustedAdvisor.dialogUpgradeToPremium.btnBuy". The cart is opened and logged
        /// before the modal is closed.
        /// </summary>
        private void ExecuteBuyCommand(string automationId)
        { 
            const string action = "mb5-buy-premium-dialog";

            var url = _cartUrlService.BuildBuyAppUrl(action, null);
            _osFacilities.OpenUrl(new (url));

            _amplitudeService.AddEvent("Launch Cart", new()
            {
                Source = $"{_navigationSource}.{_rootTelemetry}.{automationId}",
                Url = url
            });

            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        /// <summary>
        /// Asks for the trial loader secondary modal and names this dialog as its source; it does
        /// not close this modal itself.
        /// </summary>
        private void ExecuteTryPremiumCommand(string automationId)
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("navigationSource", _rootTelemetry);
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.TrialRequestLoader, navigationParameters);
        }

        private void ExecuteTryPremiumPlusCommand(string automationId)
        {
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        private void ExecuteCloseCommand(string automationId)
        {
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }
        #endregion
        /// <summary>
        /// The new state is ignored; TrialExpired reads the service again when rebound.
        /// </summary>
        private void OnLicenseStatePremiumChanged(_LicenseStateEnum licenseState)
        {
            RaisePropertyChanged(nameof(TrialExpired));
        }
    }
}
