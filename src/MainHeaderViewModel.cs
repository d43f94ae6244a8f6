/*
 * Backs the main window header: it exposes license and trial state as bindable flags and text, an
 * unread-notifications flag, and commands that open modals or the purchase page. The license,
 * trial, language and window-activation handlers only raise PropertyChanged, and the derived
 * properties are recomputed from the services each time they are read. Most modal-opening commands
 * first publish close events for both the primary and secondary modals, then publish the display
 * event for their target. Database changes to notifications that pass Filter mark notifications
 * unread, and opening the notifications center marks them read.
 */
using PelvaZo.Events;
using PelvaZo.Extensions;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Dto.Notifications;
using PelvaZo.Services.Interfaces;
using PelvaZo.Services.Notifications;
using PelvaZo.Tray.Extensions;
using PelvaZo.Core.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Linq;
using Draberia.Protection.Interop;
using PelvaZo.Services.Enums;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.ViewModels
{
    public class MainHeaderViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;
        private readonly IOSFacilities _osFacilities;
        private readonly IPoliciesService _policiesService;
        private readonly INotificationsManager _notificationsManager;
        private readonly IAmplitudeService _amplitudeService;
        private readonly ICartUrlService _cartUrlService;
        private readonly ICustomizationService _customizationService;
        private readonly ITrialService _trialService;
        private readonly ITamperProtectionService _tamperProtectionService;
        private DelegateCommand _viewAboutCommand;
        private DelegateCommand _showNotificationsCommand;
        private DelegateCommand _viewHelpCommand;
        private DelegateCommand _viewMySubscriptionCommand;
        private DelegateCommand _viewTutorialCommand;
        private DelegateCommand _renewCommand;
        private DelegateCommand _buyNowCommand;
        private DelegateCommand _activateSubscriptionCommand;
        /// <summary>
        /// Tracked from the opened and closed events rather than queried, and it gates both Filter
        /// and ShowNotifications.
        /// </summary>
        private bool _isNotificationsCenterOpened;

        /// <summary>
        /// Prefix for telemetry sources, e.g. it combines with buttonBuyNow into
        /// mainHeader.buttonBuyNow.
        /// </summary>
        private readonly string _rootTelemetry = "mainHeader.";

        public MainHeaderViewModel(
            IEventAggregator eventAggregator,
            ILicenseService licenseService,
            IOSFacilities osFacilities,
            IPoliciesService policiesService,
            INotificationsManager notificationsManager,
            IAmplitudeService amplitudeService,
            ICartUrlService cartUrlService,
            ICustomizationService customizationService,
            ITrialService trialService,
            ITamperProtectionService tamperProtectionService)
        {
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            _osFacilities = osFacilities;
            _policiesService = policiesService;
            _notificationsManager = notificationsManager;
            _amplitudeService = amplitudeService;
            _cartUrlService = cartUrlService;
            _customizationService = customizationService;
            _trialService = trialService;
            _tamperProtectionService = tamperProtectionService;

            // Each database change that passes Filter sets AreNotificationsRead to false on the UI
            // thread; the selector passes the notification through unchanged.
            _notificationsManager.SubscribeOnUiThread<IRawNotification>(
                ItemChangeType.DbChanged,
                _ => OnReadStateChanged(),
                item => item,
                Filter);

            // The getters below cache nothing, so these handlers only tell bindings which
            // properties to read again after the license state changes.
            _licenseService.LicenseStatePremiumChanged += _ =>
            {
                RaisePropertyChanged(nameof(Entitlement));
                RaisePropertyChanged(nameof(SubscriptionExpired));
                RaisePropertyChanged(nameof(IsNotLicensed));
                RaisePropertyChanged(nameof(TrialExpiresInDays));
                RaisePropertyChanged(nameof(ShowTrialBadge));
                RaisePropertyChanged(nameof(TrialExpired));
            };
            _licenseService.HasVPNFeaturesChanged += _ =>
            {
                RaisePropertyChanged(nameof(Entitlement));
                RaisePropertyChanged(nameof(IsNotLicensed));
                RaisePropertyChanged(nameof(ShowTrialBadge));
            };
            _policiesService.DisplayLanguageChanged += _ =>
            {
                RaisePropertyChanged(nameof(Entitlement));
                RaisePropertyChanged(nameof(TrialExpiresInDays));
                RaisePropertyChanged(nameof(ShowTrialBadge));
            };
            _eventAggregator.GetEvent<NotificationsCenterOpenedEvent>().Subscribe(() => _isNotificationsCenterOpened = true);
            _eventAggregator.GetEvent<NotificationsCenterClosedEvent>().Subscribe(() => _isNotificationsCenterOpened = false);
            _licenseService.PremiumTrialExpirationDateChanged += _ =>
            {
                RaisePropertyChanged(nameof(TrialExpiresInDays));
                RaisePropertyChanged(nameof(ShowTrialBadge));
            };
            // Trial days are computed on every read, so raising them again when the window is
            // activated refreshes a day count that may have changed since the last read.
            _eventAggregator.GetEvent<MainWindowActivated>().Subscribe(() =>
            {
                RaisePropertyChanged(nameof(TrialExpiresInDays));
                RaisePropertyChanged(nameof(ShowTrialBadge));
            });

        }

        /// <summary>
        /// Passing this constant to nameof yields the text Entitlement, which the handlers above
        /// raise as a property-change name.
        /// </summary>
        private const string Entitlement = "Entitlement";

        /// <summary>
        /// Each command is created on first access and reused afterwards through the
        /// null-coalescing assignment.
        /// </summary>
        public DelegateCommand ViewAboutCommand => _viewAboutCommand ??= new DelegateCommand(OnViewAboutCommand);
        public DelegateCommand ShowNotificationsCommand => _showNotificationsCommand ??= new DelegateCommand(ShowNotifications);
        public DelegateCommand ViewHelpCommand => _viewHelpCommand ??= new DelegateCommand(OnViewHelpCommand);
        public DelegateCommand ViewMySubscriptionCommand => _viewMySubscriptionCommand ??= new DelegateCommand(OnViewMySubscriptionCommand);
        public DelegateCommand ViewTutorialCommand => _viewTutorialCommand ??= new DelegateCommand(OnViewTutorialCommand);
        public DelegateCommand RenewCommand => _renewCommand ??= new DelegateCommand(OnRenewCommand);
        public DelegateCommand BuyNowCommand => _buyNowCommand ??= new DelegateCommand(OnBuyNowCommand);
        public DelegateCommand ActivateSubscriptionCommand => _activateSubscriptionCommand ??= new DelegateCommand(OnActivateSubscriptionCommand);

        /// <summary>
        /// Reads and writes go straight to the notifications manager, so the flag lives there; the
        /// setter raises PropertyChanged on every write, even when the value is unchanged.
        /// </summary>
        public bool AreNotificationsRead
        {
            get => _notificationsManager.AreNotificationsViewed;
            set
            {
                _notificationsManager.AreNotificationsViewed = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Covers both an expired and an expiring premium license.
        /// </summary>
        public bool SubscriptionExpired =>
            _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateExpired ||
            _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateExpiring;

        /// <summary>
        /// The none, trial and trial-expired premium states count as unlicensed only when VPN
        /// features are also absent, so any VPN entitlement makes this false.
        /// </summary>
        public bool IsNotLicensed =>
            ((_licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateNone ||
             _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateTrial ||
             _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateTrialExpired)
            && !_licenseService.HasVPNFeatures);

        /// <summary>
        /// Queried from the customization service on each read, and no handler here raises a change
        /// for it.
        /// </summary>
        public bool HideRenew => _customizationService.GetCustomizations(CustomizableModule.Main)
            .Contains(CustomizationType.HeaderAndTrayHideRenew);

        /// <summary>
        /// Needs a trial license, a non-empty day text and a trial that is not a plus trial; when
        /// no days remain the text is empty, so the badge hides even while the state is still
        /// trial.
        /// </summary>
        public bool ShowTrialBadge => _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateTrial
                                        && !string.IsNullOrEmpty(TrialExpiresInDays)
                                        && !_licenseService.IsPlusTrial;
        public bool TrialExpired => _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateTrialExpired;
        public string TrialExpiresInDays
        {
            get
            {
                // Example: 1 gives the ExpiresToday text, 0 or a negative count gives an empty
                // string, and 5 formats ExpiresInXDays with 5; the case for 1 is checked before
                // the others.
                var expiresInDays = _trialService.GetTrialExpirationDays();
                return expiresInDays switch
                {
                    1 => TranslationService.GetValue("ExpiresToday"),
                    < 1 => String.Empty,
                    _ => String.Format(TranslationService.GetValue("ExpiresInXDays"), expiresInDays)
                };
            }
        }

        private void OnViewAboutCommand()
        {
            CloseModals();
            _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.About);
        }

        private void OnViewHelpCommand()
        {
            CloseModals();
            _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.Help);
        }

        private void ShowNotifications()
        {
            // Returns before closing modals or publishing again while the center is already shown.
            if (_isNotificationsCenterOpened)
            {
                return;
            }

            CloseModals();
            _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.Notifications);
            // Notifications count as read as soon as the center is requested.
            AreNotificationsRead = true;
        }

        private void OnViewMySubscriptionCommand()
        {
            // Shows nothing while tamper protection reports the subscription screen locked;
            // otherwise the license service is asked to check before the modal opens.
            if (!_tamperProtectionService.IsMySubscriptionLocked(true))
            {
                _licenseService.Check();
                CloseModals();
                _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.MySubscription);
            }
        }

        private void OnViewTutorialCommand()
        {
            CloseModals();
            // The tutorial event is logged with no properties.
            _amplitudeService.AddEvent("Show DashboardTutorial", null);
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.WelcomeTutorial);
        }

        private void OnRenewCommand()
        {
            CloseModals();
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.SubscriptionExpired);
        }

        /// <summary>
        /// Rejects every notification while the center is open, so items arriving during viewing do
        /// not mark the set unread; otherwise only types below 11 and type 24 pass.
        /// </summary>
        private bool Filter(IRawNotification rawNotification) =>
            !_isNotificationsCenterOpened && rawNotification.NotificationType is < 11 or 24;

        private void OnReadStateChanged()
        {
            AreNotificationsRead = false;
        }

        private void OnBuyNowCommand()
        {
            // The URL comes from the cart service with a fixed source tag, and new Uri throws on a
            // string that is not an absolute URI, which stops both the open and the telemetry
            // event.
            var url = _cartUrlService.BuildBuyAppUrl("mb5-header-buynow", null);
            _osFacilities.OpenUrl(new Uri(url));
            _amplitudeService.AddEvent("Launch Cart",
                new AmplitudeEventProperties { Source = _rootTelemetry + "buttonBuyNow", Url = url });
        }

        private void OnActivateSubscriptionCommand()
        {
            CloseModals();
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.ActivateSubscription);
        }

        /// <summary>
        /// Closes both modal layers so a newly displayed modal is not stacked over one left open.
        /// </summary>
        private void CloseModals()
        {
            _eventAggregator.GetEvent<ClosePrimaryModalEvent>().Publish();
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }
    }
}
