/*
 * Backs the main navigation bar: it tracks the selected page, and its commands either set that
 * page and publish a main-content navigation request or open the claim-trial window. As a Prism
 * navigation target it subscribes to license events in OnNavigatedTo and unsubscribes in
 * OnNavigatedFrom, and those events only raise changes for the computed visibility flags. Whether
 * the identity page was seen is read from application settings at construction and written back
 * the first time that page is shown.
 */
using PelvaZo.Core.Enums;
using PelvaZo.Core.Events;
using PelvaZo.Events;
using PelvaZo.Extensions;
using PelvaZo.Services;
using PelvaZo.Services.Dto;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Linq;
using Draberia.Protection.Interop;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.ViewModels
{
    public class MainNavigationBarViewModel : BindableBase, INavigationAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;
        private readonly ICustomizationService _customizationService;
        private readonly IMBSettings _mbSettings;
        private MainNavigationPage _mainNavigationPage;
        private DelegateCommand<string> _showDashboardCommand;
        private DelegateCommand<string> _showIdentityCommand;
        private DelegateCommand<string> _showSettingsCommand;
        private DelegateCommand<string> _claimTrialCommand;
        /// <summary>
        /// Mirrors the persisted IdentitySeen setting and is loaded once in the constructor.
        /// </summary>
        private bool _identitySeen;

        public MainNavigationBarViewModel(
            IEventAggregator eventAggregator,
            ILicenseService licenseService,
            ICustomizationService customizationService,
            IMBSettings mbSettings)
        {
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            _customizationService = customizationService;
            _mbSettings = mbSettings;
            _identitySeen = _mbSettings.GetModel<ApplicationSettings>().IdentitySeen;
        }

        public MainNavigationPage MainNavigationPage
        {
            get => _mainNavigationPage;
            set => SetProperty(ref _mainNavigationPage, value);
        }

        public DelegateCommand<string> ShowDashboardCommand => _showDashboardCommand ??= new DelegateCommand<string>(ExecuteShowDashboardCommand);
        public DelegateCommand<string> ShowIdentityCommand => _showIdentityCommand ??= new DelegateCommand<string>(ExecuteShowIdentityCommand);
        public DelegateCommand<string> ShowSettingsCommand => _showSettingsCommand ??= new DelegateCommand<string>(ExecuteShowSettingsCommand);
        public DelegateCommand<string> ClaimTrialCommand => _claimTrialCommand ??= new DelegateCommand<string>(ExecuteClaimTrialCommand);

        /// <summary>
        /// True only when a trial can be claimed, the premium state is none, and the navigation bar
        /// customizations do not hide premium utilities.
        /// </summary>
        public bool ShowClaimTrialButton =>
            _licenseService.PremiumTrialAvailable &&
            _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateNone &&
            !_customizationService.GetCustomizations(CustomizableModule.NavigationBar).Contains(CustomizationType.HidePremiumUtilities);

        /// <summary>
        /// Read again from the customizations on each access.
        /// </summary>
        public bool ShowIdentityFeature => !_customizationService.GetCustomizations(CustomizableModule.IdentityNavigation).Contains(CustomizationType.IdentityDisable);

        public bool IdentitySeen
        {
            get => _identitySeen;
            set => SetProperty(ref _identitySeen, value);
        }

        /// <summary>
        /// Handlers attach here and detach in OnNavigatedFrom, so they fire only between those two
        /// calls.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _licenseService.PremiumTrialAvailableChanged += OnTrialAvailableChanged;
            _licenseService.LicenseStatePremiumChanged += OnLicenseStatePremiumChanged;

            // A missing page parameter leaves the current selection as it is.
            if (navigationContext.Parameters.TryGetValue("page", out MainNavigationPage page))
            {
                MainNavigationPage = page;
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for each navigation to the view instead
        /// of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _licenseService.PremiumTrialAvailableChanged -= OnTrialAvailableChanged;
            _licenseService.LicenseStatePremiumChanged -= OnLicenseStatePremiumChanged;
        }

        /// <summary>
        /// The local selection is set first, then the content region is asked to navigate.
        /// </summary>
        private void ExecuteShowDashboardCommand(string automationId)
        {
            MainNavigationPage = MainNavigationPage.Dashboard;
            _eventAggregator.GetEvent<MainContentRegionNavigationRequested>().Publish(Core.Events.IMainContentRegionNavigationParams.Dashboard);
        }

        private void ExecuteShowIdentityCommand(string automationId)
        {
            MainNavigationPage = MainNavigationPage.Identity;
            _eventAggregator.GetEvent<MainContentRegionNavigationRequested>().Publish(Core.Events.IMainContentRegionNavigationParams.Identity());

            // The setting is saved and the bindable flag updated only on the first visit, and
            // later visits skip the write.
            if (!IdentitySeen)
            {
                _mbSettings.AddOrUpdate<ApplicationSettings>(m => m.IdentitySeen = true);
                IdentitySeen = true;
            }
        }

        private void ExecuteShowSettingsCommand(string automationId)
        {
            MainNavigationPage = MainNavigationPage.Settings;
            _eventAggregator.GetEvent<MainContentRegionNavigationRequested>().Publish(Core.Events.IMainContentRegionNavigationParams.Settings());
        }

        private void ExecuteClaimTrialCommand(string automationId)
        {
            // The automation id tags where the request came from, e.g. ClaimTrial gives a
            // navigationSource of NavBar.ClaimTrial.
            var navParams = new NavigationParameters
            {
                { "navigationSource", $"NavBar.{automationId}" }
            };
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.ClaimTrialTipsWindow, navParams);
        }

        /// <summary>
        /// The state argument is not read, since both flags recompute from the services when
        /// bindings read them again.
        /// </summary>
        private void OnLicenseStatePremiumChanged(_LicenseStateEnum licenseState)
        {
            RaisePropertyChanged(nameof(ShowClaimTrialButton));
            RaisePropertyChanged(nameof(ShowIdentityFeature));
        }

        /// <summary>
        /// Only the claim button depends on trial availability, so only that flag is raised.
        /// </summary>
        private void OnTrialAvailableChanged(bool trialAvailable) => RaisePropertyChanged(nameof(ShowClaimTrialButton));
    }
}
