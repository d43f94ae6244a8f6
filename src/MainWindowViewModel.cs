/*
 * Runs the main window shell. It fills the header, navigation bar and content regions, and opens
 * or closes three modal regions (primary, secondary, tertiary) in response to aggregator events,
 * exposing each level as a bindable flag. When the window opens, the activation customizations
 * choose one of two startup flows, which lead to the welcome screen, the Premium modal or the
 * dashboard, followed by threat, trial and subscription checks. License, scan, update, game-mode
 * and service events all go through the same modal and navigation helpers. Every subscription made
 * in the constructor is removed again in OnMainWindowClosed.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using PelvaZo.Services;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;
using Microsoft.Extensions.Logging;
using PelvaZo.Extensions;
using PelvaZo.ViewModels.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using PelvaZo.Core;
using PelvaZo.Core.Interfaces;
using PelvaZo.Core.Enums;
using PelvaZo.Events;
using PelvaZo.Events.Dialogs;
using PelvaZo.Views;
using PelvaZo.Navigation;
using System.Linq;
using Draberia.Protection.Interop;
using PelvaZo.Core.Events;
using PelvaZo.Enums;
using Prism.Commands;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private readonly ILicenseService _licenseService;
        private readonly IScanService _scanService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private readonly IRTPService _rtpService;
        private readonly IMBSettings _mbSettings;
        private readonly IScannerNavigator _scannerNavigator;
        private readonly IWindowLayoutService _windowLayoutService;
        private readonly IAmplitudeService _amplitudeService;
        private readonly ITrialService _trialService;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ICustomizationService _customizationService;
        private readonly ITamperProtectionService _tamperProtectionService;

        /// <summary>
        /// Captured on the constructing thread; Send on it runs the delegate synchronously on that
        /// context, which is how service callbacks reach aggregator subscribers and regions in
        /// OnGameModeStarted and OnLicenseStatePremiumChanged.
        /// </summary>
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

       

        /// <summary>
        /// Created on first read of the matching command property and reused afterwards, so
        /// bindings always see the same instance.
        /// </summary>
        private DelegateCommand _closeWindowCommand;
        private DelegateCommand<string> _getStartedCommand;

        /// <summary>
        /// Backing fields for the bindable visibility flags; the close handlers read the modal
        /// flags as a guard, so each must match what its region actually shows.
        /// </summary>
        private bool _isWelcomeScreenDisplayed;
        private bool _isPrimaryModalDisplayed;
        private bool _isSecondaryModalDisplayed;
        private bool _isTertiaryModalDisplayed;
        private bool _isDialogDisplayed;
        private bool _isNotificationsCenterDisplayed;

        public MainWindowViewModel(IEventAggregator eventAggregator,
                                   ILicenseService licenseService,
                                   IScanService scanService,
                                   IRegionManager regionManager,
                                   IRTPService rtpService,
                                   IMBSettings mbSettings,
                                   IScannerNavigator scannerNavigator,
                                   IWindowLayoutService windowLayoutService,
                                   IOSFacilities osFacilities,
                                   ILoggerFactory loggerFactory,
                                   IAmplitudeService amplitudeService,
                                   ITrialService trialService,
                                   ISubscriptionService subscriptionService,
                                   ICustomizationService customizationService,
                                   ITamperProtectionService tamperProtectionService)
        {
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            _scanService = scanService;
            _regionManager = regionManager;
            _rtpService = rtpService;
            _mbSettings = mbSettings;
            _scannerNavigator = scannerNavigator;
            _windowLayoutService = windowLayoutService;
            _amplitudeService = amplitudeService;
            _trialService = trialService;
            _subscriptionService = subscriptionService;
            OsFacilities = osFacilities;
            LoggerFactory = loggerFactory;
            _customizationService = customizationService;
            _tamperProtectionService = tamperProtectionService;

            // Most handlers use ThreadOption.UIThread because they set bound properties and drive
            // regions; the dialog and service-not-responding handlers run on the publisher's
            // thread instead.
            _eventAggregator.GetEvent<MainWindowOpened>().Subscribe(OnMainWindowOpened, ThreadOption.UIThread);
            _eventAggregator.GetEvent<MainWindowClosed>().Subscribe(OnMainWindowClosed, ThreadOption.UIThread);

            _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Subscribe(OnDisplayPrimaryModalEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Subscribe(OnDisplaySecondaryModalEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DisplayTertiaryModalEvent>().Subscribe(OnDisplayTertiaryModalEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ClosePrimaryModalEvent>().Subscribe(OnClosePrimaryModalEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Subscribe(OnCloseSecondaryModalEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CloseTertiaryModalEvent>().Subscribe(OnCloseTertiaryModalEvent, ThreadOption.UIThread);

            _eventAggregator.GetEvent<DialogOpenedEvent>().Subscribe(OnDialogOpened);
            _eventAggregator.GetEvent<DialogClosedEvent>().Subscribe(OnDialogClosed);

            _eventAggregator.GetEvent<CheckForUpdatesEvent>().Subscribe(OnCheckForUpdatesEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ServiceNotRespondingEvent>().Subscribe(OnServiceNotRespondingEvent);

            _eventAggregator.GetEvent<ScanStateOrPhaseChangedEvent>().Subscribe(OnScanStateOrPhaseChangedEvent, ThreadOption.UIThread);

            _eventAggregator.GetEvent<MainContentRegionNavigationRequested>().Subscribe(OnMainContentRegionNavigationRequested, ThreadOption.UIThread);

            // These are plain .NET events, which hold a strong reference to this view model until
            // OnMainWindowClosed detaches them.
            _rtpService.GameModeStarted += OnGameModeStarted;
            _licenseService.LicenseStatePremiumChanged += OnLicenseStatePremiumChanged;

          
        }

        public DelegateCommand CloseWindowCommand => _closeWindowCommand ?? (_closeWindowCommand = new DelegateCommand(OnCloseWindowCommand));

        public DelegateCommand<string> GetStartedCommand => _getStartedCommand ?? (_getStartedCommand = new DelegateCommand<string>(OnGetStartedCommand));

        public IEventAggregator EventAggregator => _eventAggregator;
        public IScanService ScanService => _scanService;
        public IScannerNavigator ScannerNavigator => _scannerNavigator;

        public bool IsWelcomeScreenDisplayed
        {
            get => _isWelcomeScreenDisplayed; set => SetProperty(ref _isWelcomeScreenDisplayed, value);
        }

        public bool IsPrimaryModalDisplayed
        {
            get => _isPrimaryModalDisplayed; set => SetProperty(ref _isPrimaryModalDisplayed, value);
        }

        public bool IsSecondaryModalDisplayed
        {
            get => _isSecondaryModalDisplayed; set => SetProperty(ref _isSecondaryModalDisplayed, value);
        }

        public bool IsTertiaryModalDisplayed
        {
            get => _isTertiaryModalDisplayed; set => SetProperty(ref _isTertiaryModalDisplayed, value);
        }

        public bool IsNotificationsCenterDisplayed
        {
            get => _isNotificationsCenterDisplayed; set => SetProperty(ref _isNotificationsCenterDisplayed, value);
        }

        public bool IsDialogDisplayed
        {
            get => _isDialogDisplayed; set => SetProperty(ref _isDialogDisplayed, value);
        }

        public IWindowLayoutService WindowLayoutService => _windowLayoutService;
        public IOSFacilities OsFacilities { get; }
        public ILoggerFactory LoggerFactory { get; }

        public string Title => "Draberia";

        private void OnCloseWindowCommand()
        {
            _eventAggregator.GetEvent<MainWindowCloseRequested>().Publish(CloseReason.UserClicked);
        }

        /// <summary>
        /// The primary modal has no duplicate guard, so every event navigates again even when the
        /// same view is already active.
        /// </summary>
        private void OnDisplayPrimaryModalEvent(IPrimaryModalEventPayload payload)
        {
            IsPrimaryModalDisplayed = true;
            // The notifications flag follows the requested type, so opening any other primary
            // modal clears it.
            IsNotificationsCenterDisplayed = payload.ModalType == PrimaryModalType.Notifications;

            switch (payload.ModalType)
            {
                // Both VPN rule types share one view and pick its tab by index (Require 0, Bypass
                // 1); these cases drop payload.NavigationParameters.
                case PrimaryModalType.VPNConnectionRules_Require:
                    _regionManager.RequestNavigate("MainWindowPrimaryModalRegion", "VPNConnectionRulesView", new NavigationParameters { { "SelectedTabIndex", 0 } });
                    break;
                case PrimaryModalType.VPNConnectionRules_Bypass:
                    _regionManager.RequestNavigate("MainWindowPrimaryModalRegion", "VPNConnectionRulesView", new NavigationParameters { { "SelectedTabIndex", 1 } });
                    break;
                default:
                    // The view name is the enum name plus "View", so PrimaryModalType.Scanner
                    // navigates to "ScannerView", the name ShowThreatsPage checks for.
                    _regionManager.RequestNavigate("MainWindowPrimaryModalRegion", $"{payload.ModalType}View", payload.NavigationParameters);
                    break;
            }
        }
        private void OnDisplaySecondaryModalEvent(ISecondaryModalEventPayload payload)
        {
            var viewName = $"{payload.ModalType}View";

            // Skips renavigation when the requested view is already active, matched as a substring
            // of the view's ToString text (the type's full name unless overridden), e.g.
            // "PelvaZo.Views.TrialExpirationView" contains "TrialExpirationView".
            if (IsSecondaryModalDisplayed && _regionManager.Regions["MainWindowSecondaryModalRegion"].ActiveViews.Any(x => x.ToString().Contains(viewName)))
                return;

            IsSecondaryModalDisplayed = true;
            _regionManager.RequestNavigate("MainWindowSecondaryModalRegion", viewName, payload.NavigationParameters);
        }

        /// <summary>
        /// Works the same way as the secondary handler, but on the tertiary region, so a repeated
        /// WelcomeToMb5 request leaves the shown view untouched.
        /// </summary>
        private void OnDisplayTertiaryModalEvent(ITertiaryModalEventPayload payload)
        {
            var viewName = $"{payload.ModalType}View";

            if (IsTertiaryModalDisplayed && _regionManager.Regions["MainWindowTertiaryModalRegion"].ActiveViews.Any(x => x.ToString().Contains(viewName)))
                return;

            IsTertiaryModalDisplayed = true;
            _regionManager.RequestNavigate("MainWindowTertiaryModalRegion", viewName, payload.NavigationParameters);
        }

        private void OnClosePrimaryModalEvent()
        {
            // Repeated close events are no-ops, so CloseModals can publish a close for a level
            // that is not open.
            if (!IsPrimaryModalDisplayed)
                return;

            // The flag is cleared before the telemetry check so that the check sees this level as
            // gone.
            IsPrimaryModalDisplayed = false;

            var activeView = _regionManager.Regions["MainWindowPrimaryModalRegion"].ActiveViews.FirstOrDefault();
            if (activeView != null)
            {
                // Only the first active view is deactivated, and CallNavigatedFrom then lets its
                // view model run OnNavigatedFrom.
                _regionManager.Regions["MainWindowPrimaryModalRegion"].Deactivate(activeView);
                CallNavigatedFrom(activeView);
            }

            CheckForDashboardAndSendTelemetry();
        }

        private void OnCloseSecondaryModalEvent()
        {
            if (!IsSecondaryModalDisplayed)
                return;

            IsSecondaryModalDisplayed = false;
            // Closing the secondary level also clears the notifications flag, which the primary
            // close handler leaves as it is.
            IsNotificationsCenterDisplayed = false;

            var activeView = _regionManager.Regions["MainWindowSecondaryModalRegion"].ActiveViews.FirstOrDefault();
            if (activeView != null)
            {
                _regionManager.Regions["MainWindowSecondaryModalRegion"].Deactivate(activeView);
                CallNavigatedFrom(activeView);
            }

            CheckForDashboardAndSendTelemetry();
        }

        private void OnCloseTertiaryModalEvent()
        {
            if (!IsTertiaryModalDisplayed)
                return;

            IsTertiaryModalDisplayed = false;

            var activeView = _regionManager.Regions["MainWindowTertiaryModalRegion"].ActiveViews.FirstOrDefault();
            if (activeView != null)
            {
                _regionManager.Regions["MainWindowTertiaryModalRegion"].Deactivate(activeView);
                CallNavigatedFrom(activeView);
            }

            CheckForDashboardAndSendTelemetry();
        }

        private void OnDialogClosed()
        {
            IsDialogDisplayed = false;
        }

        private void OnDialogOpened()
        {
            IsDialogDisplayed = true;
        }

        /// <summary>
        ///     Initializes the main view and open the onboarding flow if required.
        /// </summary>
        private void OnMainWindowOpened()
        {
            _regionManager.RequestNavigate("MainHeaderRegion", nameof(MainHeaderView));
            _regionManager.RequestNavigate("NavigationBarRegion", nameof(MainNavigationBarView));

            // Header and navigation bar are requested first for both flows; the
            // ForcedKeyActivation customization then decides which startup flow runs.
            if (_customizationService.GetCustomizations(CustomizableModule.Activation).Contains(CustomizationType.ForcedKeyActivation))
                StartForcedKeyActivationFlow();
            else
                StartNormalFlow();
        }

        /// <summary>
        ///     Forced key activation onboarding flow.
        ///     1) Onboarding screen
        ///     2) Activate Premium dialog
        ///     3) Dashboard
        /// </summary>
        private void StartForcedKeyActivationFlow()
        {
            // Any count above zero means the onboarding was seen; in this flow the count is
            // written to 1 as soon as the welcome screen is shown.
            bool onboardingSeen = _mbSettings.GetModel<Services.Dto.ApplicationSettings>().CountOnboardingSeen > 0;
            if (!onboardingSeen)
            {
                IsWelcomeScreenDisplayed = true;
                _mbSettings.AddOrUpdate<Services.Dto.ApplicationSettings>(m=> m.CountOnboardingSeen = 1);
            }

            // Force-activate Premium if the user is not yet activated. Show the dashboard if the user is already activated. 
            if (!_licenseService.HasPremiumFeatures)
                _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.DraberiaPremium, new NavigationParameters { { "isAffiliate", true } });
            else
            {
                NavigateToDashboard();

                if (_scannerNavigator.ShowThreatsPage)
                    ShowThreatsPage();

                // This flow checks only subscription expiry, not trial expiry.
                CheckShowSubscriptionExpirationModal();
            }
        }

        /// <summary>
        ///     Normal onboarding flow, the modal is only display if client is using "Free" version.
        /// </summary>
        private void StartNormalFlow()
        {
            var onboardingSeen = _mbSettings.GetModel<Services.Dto.ApplicationSettings>().CountOnboardingSeen > 0;

            // The welcome screen and Premium modal need all three to hold, e.g. onboarding unseen,
            // no Premium and no VPN features; having either feature goes to the dashboard instead.
            if (!onboardingSeen && !_licenseService.HasPremiumFeatures && !_licenseService.HasVPNFeatures)
            {
                IsWelcomeScreenDisplayed = true;
                // This branch does not write CountOnboardingSeen; only the else branch records it.
                _amplitudeService.AddEvent("Show OnboardingFlow");
                _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.DraberiaPremium);
            }
            else
            {
                NavigateToDashboard();

                if (!onboardingSeen)
                    _mbSettings.AddOrUpdate<Services.Dto.ApplicationSettings>(m=> m.CountOnboardingSeen = 1);

                if (_scannerNavigator.ShowThreatsPage)
                    ShowThreatsPage();

                // Trial expiry is checked before subscription expiry, and both publish into the
                // same secondary region.
                CheckShowTrialExpirationModal();
                CheckShowSubscriptionExpirationModal();
            }
        }

        private void OnMainContentRegionNavigationRequested(IMainContentRegionNavigationParams page)
        {
            switch (page.NavigationPage)
            {
                case MainNavigationPage.Dashboard:
                    NavigateToDashboard();
                    break;
                // The when clauses need the matching payload subtype; a mismatched payload, or any
                // other page value, navigates no content.
                case MainNavigationPage.Identity when page is IdentityMainContentRegionNavigationParams identityPageParams:
                    NavigateToIdentity(identityPageParams.IdentityPage);
                    break;
                case MainNavigationPage.Settings when page is SettingsMainContentRegionNavigationParams settingsPageParams:
                    NavigateToSettings(settingsPageParams.SettingsPage);
                    break;
            }

            // The navigation bar update and CloseModals run for every request, including ones
            // where the switch navigated nothing.
            _regionManager.RequestNavigate("NavigationBarRegion", nameof(MainNavigationBarView), new NavigationParameters { { "page", page.NavigationPage } });
            CloseModals();
        }

        /// <summary>
        /// Only primary and secondary levels are closed; a tertiary modal stays open across main
        /// content navigation.
        /// </summary>
        private void CloseModals()
        {
            _eventAggregator.GetEvent<ClosePrimaryModalEvent>().Publish();
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        /// <summary>
        /// Mirrors the constructor's subscription list one for one, including the window events
        /// themselves, so any new subscription needs a matching removal here.
        /// </summary>
        private void OnMainWindowClosed()
        {
            _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Unsubscribe(OnDisplayPrimaryModalEvent);
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Unsubscribe(OnDisplaySecondaryModalEvent);
            _eventAggregator.GetEvent<DisplayTertiaryModalEvent>().Unsubscribe(OnDisplayTertiaryModalEvent);
            _eventAggregator.GetEvent<ClosePrimaryModalEvent>().Unsubscribe(OnClosePrimaryModalEvent);
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Unsubscribe(OnCloseSecondaryModalEvent);
            _eventAggregator.GetEvent<CloseTertiaryModalEvent>().Unsubscribe(OnCloseTertiaryModalEvent);

            _eventAggregator.GetEvent<MainWindowOpened>().Unsubscribe(OnMainWindowOpened);
            _eventAggregator.GetEvent<MainWindowClosed>().Unsubscribe(OnMainWindowClosed);

            _eventAggregator.GetEvent<DialogOpenedEvent>().Unsubscribe(OnDialogOpened);
            _eventAggregator.GetEvent<DialogClosedEvent>().Unsubscribe(OnDialogClosed);

            _eventAggregator.GetEvent<CheckForUpdatesEvent>().Unsubscribe(OnCheckForUpdatesEvent);
            _eventAggregator.GetEvent<ServiceNotRespondingEvent>().Unsubscribe(OnServiceNotRespondingEvent);

            _eventAggregator.GetEvent<ScanStateOrPhaseChangedEvent>().Unsubscribe(OnScanStateOrPhaseChangedEvent);

            _eventAggregator.GetEvent<MainContentRegionNavigationRequested>().Unsubscribe(OnMainContentRegionNavigationRequested);

            _rtpService.GameModeStarted -= OnGameModeStarted;
            _licenseService.LicenseStatePremiumChanged -= OnLicenseStatePremiumChanged;
        }
       
        /// <summary>
        /// Views without a UserControl wrapper or a navigation-aware DataContext are skipped, and
        /// the callback receives a null navigation context.
        /// </summary>
        private void CallNavigatedFrom(object activeView)
        {
            if ((activeView as UserControl)?.DataContext is INavigationAware activeViewModel)
                activeViewModel.OnNavigatedFrom(null);
        }

        private void CheckForDashboardAndSendTelemetry()
        {
            // The "Dashboard" substring matches all three dashboard views; e.g. closing the
            // secondary level while a primary modal is still open sends nothing.
            if (_regionManager.Regions["MainWindowContentRegion"].ActiveViews.Any(x => x.ToString().Contains("Dashboard"))
                && !IsPrimaryModalDisplayed
                && !IsSecondaryModalDisplayed
                && !IsTertiaryModalDisplayed)
            {
                _amplitudeService.AddEvent("Show Dashboard");
            }
        }

        /// <summary>
        /// Reached from every dashboard navigation, so the check reruns on refreshes; the tertiary
        /// handler's guard stops a duplicate navigation when the view is already shown.
        /// </summary>
        private void DisplayWelcomeToMb5DialogIfNecessary()
        {
            if (_mbSettings.GetModel<Services.Dto.ApplicationSettings>().ShowWelcomeToMb5Dialog)
                _eventAggregator.GetEvent<DisplayTertiaryModalEvent>().Publish(TertiaryModalType.WelcomeToMb5);
        }

        private void OnGameModeStarted()
        {
            // Publishing happens inside the Send call, so the close request runs on the captured
            // context before this handler returns.
            _uiContext.Send(_ => _eventAggregator.GetEvent<MainWindowCloseRequested>().Publish(CloseReason.GameModeStarted), null);
        }

        private void OnLicenseStatePremiumChanged(_LicenseStateEnum licenseState)
        {
            // While forced activation applies and Premium is missing, any license change closes
            // the primary modal and reopens the Premium modal, and nothing else in this handler
            // runs.
            if (_customizationService.GetCustomizations(CustomizableModule.Activation).Contains(CustomizationType.ForcedKeyActivation)
                && !_licenseService.HasPremiumFeatures)
            {
                _eventAggregator.GetEvent<ClosePrimaryModalEvent>().Publish();
                _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.DraberiaPremium, new NavigationParameters { { "isAffiliate", true } });
            }
            else
            {
                // Expired goes through the trial service's own check, whereas Dead always shows
                // the subscription expiration modal; other states change no modal.
                switch (licenseState)
                {
                    case _LicenseStateEnum.LicenseStateExpired:
                        CheckShowTrialExpirationModal();
                        break;
                    case _LicenseStateEnum.LicenseStateDead:
                        _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.SubscriptionExpiration);
                        break;
                }
                // The dashboard refresh is sent to the captured context for every state in this
                // branch, including ones the switch ignores.
                _uiContext.Send(_ => RefreshDashboardView(), null);
            }
        }

        private void OnCheckForUpdatesEvent(CheckForUpdatesOptions options)
        {
            // Updates are offered only once onboarding has been seen.
            var onboardingSeen = _mbSettings.GetModel<Services.Dto.ApplicationSettings>().CountOnboardingSeen > 0;

            // The dialog is blocked only when the secondary region already shows
            // CheckForUpdatesView; another secondary modal, e.g. TrialExpiration, is replaced by
            // it.
            var canShowCheckForUpdateDialog = !IsSecondaryModalDisplayed || !_regionManager.Regions["MainWindowSecondaryModalRegion"].ActiveViews.Any(x => x.ToString().Contains("CheckForUpdatesView"));

            // Keeps the update dialog from covering the Premium modal that forced activation
            // requires.
            var showDraberiaPremiumDialog = _customizationService.GetCustomizations(CustomizableModule.Activation).Contains(CustomizationType.ForcedKeyActivation) && !_licenseService.HasPremiumFeatures;

            if (!onboardingSeen
                || !canShowCheckForUpdateDialog
                || showDraberiaPremiumDialog)
                return;

            IsSecondaryModalDisplayed = true;
            var navParams = new NavigationParameters { { "options", options } };

            _regionManager.RequestNavigate("MainWindowSecondaryModalRegion", "CheckForUpdatesView", navParams);
        }

        private void OnServiceNotRespondingEvent()
        {
            // Unlike the other secondary requests, this one has no duplicate or state guard and
            // navigates on every event.
            IsSecondaryModalDisplayed = true;
            _regionManager.RequestNavigate("MainWindowSecondaryModalRegion", $"{SecondaryModalType.ServiceNotRespondingDialog}View");
        }

        private void OnScanStateOrPhaseChangedEvent((ScanState ScanState, _ScanPhase ScanPhase) _)
        {
            // The tuple payload is ignored; UiUtils decides from the scan service's current state
            // alone.
            if (UiUtils.ShowScanThreatView(_scanService))
                ShowThreatsPage();
        }

        private void ShowThreatsPage()
        {
            // With no primary modal open it opens the scanner on the ScanStatus tab and Threats
            // page; with one open it only swaps in ScannerView, passing no parameters, and leaves
            // an active scanner view as it is.
            if (!_isPrimaryModalDisplayed)
                _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.Scanner, new NavigationParameters { { "tab", ScannerTab.ScanStatus }, { "scannerPage", ScannerEnums.ScannerPage.Threats } });
            else
            {
                if (!_regionManager.Regions["MainWindowPrimaryModalRegion"].ActiveViews.Any(x => x.ToString().Contains("ScannerView")))
                    _regionManager.RequestNavigate("MainWindowPrimaryModalRegion", "ScannerView");
            }
        }

        private void CheckShowTrialExpirationModal()
        {
            if (_trialService.ShowTrialExpirationModal())
                _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.TrialExpiration);
        }

        private void CheckShowSubscriptionExpirationModal()
        {
            if (_subscriptionService.ShowSubscriptionExpirationModal())
                _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.SubscriptionExpiration);
        }

        private void OnGetStartedCommand(string automationId)
        {
            // The returned task is discarded, and the welcome flag clears about 700 ms after the
            // command runs.
            _ = Task.Delay(700).ContinueWith(_ => IsWelcomeScreenDisplayed = false);
        }

        private void NavigateToDashboard()
        {
            var dashboardCustomizations = _customizationService.GetCustomizations(CustomizableModule.Dashboard);

            var dashboard = "DashboardView";

            // WhatsNewTab takes precedence over Stig when both customizations are present; with
            // neither, the plain DashboardView is used.
            if (dashboardCustomizations.Contains(CustomizationType.WhatsNewTab))
                dashboard = "DashboardWithBlogView";
            else if (dashboardCustomizations.Contains(CustomizationType.Stig))
                dashboard = "DashboardTeamsView";

            _regionManager.RequestNavigate("MainWindowContentRegion", dashboard);
            DisplayWelcomeToMb5DialogIfNecessary();
        }

        private void NavigateToIdentity(IdentityPage identityPage)
        {
            // When the module is hidden, the caller still updates the navigation bar and closes
            // the modals.
            if (_customizationService.GetCustomizations(CustomizableModule.Identity).Contains(CustomizationType.HideIdentityModule))
                return;

            _regionManager.RequestNavigate("MainWindowContentRegion", "IdentityView",
                                                                                    new NavigationParameters { { "preferredPage", identityPage } });
        }
        private void NavigateToSettings(SettingsPage settingsPage)
        {
            // Navigation happens only while IsSettingsNodeLocked returns false; the meaning of its
            // true argument is left to the tamper protection service.
            if (!_tamperProtectionService.IsSettingsNodeLocked(true))
                _regionManager.RequestNavigate("MainWindowContentRegion", "SettingsView",
                                                                                        new NavigationParameters { { "page", settingsPage } });
        }

        private void RefreshDashboardView()
        {
            // This runs from license callbacks, so it returns early when the content region has
            // not been registered yet rather than indexing a missing name.
            if (!_regionManager.Regions.ContainsRegionWithName("MainWindowContentRegion"))
                return;

            var region = _regionManager.Regions["MainWindowContentRegion"];
            var activeView = region.ActiveViews.FirstOrDefault();

            // Only a dashboard view is rebuilt; deactivating it first makes NavigateToDashboard
            // pick the variant again from the current customizations, while any other active
            // content view is left untouched.
            if (activeView is DashboardView or DashboardWithBlogView or DashboardTeamsView)
            {
                region.Deactivate(activeView);
                NavigateToDashboard();
            }
        }
    }
}
