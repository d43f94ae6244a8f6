/*
 * Drives the dialog shown when the premium trial is about to end or has ended. OnNavigatedTo reads
 * the Teams customization, builds the benefit list for the current license state, raises change
 * notices and logs a show event. While the dialog is shown, license-state changes and main-window
 * activation re-raise TrialExpired, IsTeams and Title so bindings read them again. The commands
 * end the trial where needed, open a cart URL, log telemetry and close the modal through
 * CloseSecondaryModalEvent. OnNavigatedTo attaches the two handlers and OnNavigatedFrom detaches
 * them, so the calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using Draberia.Protection.Interop;
using PelvaZo.Core.Interfaces;
using PelvaZo.Events;
using PelvaZo.Models;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace PelvaZo.ViewModels
{
    public class TrialExpirationViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;
        private readonly IAmplitudeService _amplitudeService;
        private readonly ICartUrlService _cartUrlService;
        private readonly IMBAMService _solsalixService;
        private readonly IOSFacilities _osFacilities;
        private readonly ICustomizationService _customizationService;
        private readonly ITrialService _trialService;
        private readonly ILogger<TrialExpirationViewModel> _logger;

        private DelegateCommand<string> _closeCommand;
        private DelegateCommand<string> _upgradeCommand;
        private DelegateCommand<string> _continueFreeCommand;
        /// <summary>
        /// Set only in OnNavigatedTo; until then IsTeams reads false and the non-Teams reason codes
        /// are chosen.
        /// </summary>
        private bool _isTeamsProduct;
        private ObservableCollection<TrialBenefits> _benefits = new();

        public TrialExpirationViewModel(
            IEventAggregator eventAggregator,
            ILicenseService licenseService,
            IAmplitudeService amplitudeService,
            ICartUrlService cartUrlService,
            IMBAMService solsalixService,
            IOSFacilities osFacilities,
            ICustomizationService customizationService,
            ITrialService trialService,
            ILoggerFactory loggerFactory)
        {
            _eventAggregator = eventAggregator;
            _licenseService  = licenseService;
            _amplitudeService = amplitudeService;
            _cartUrlService = cartUrlService;
            _solsalixService = solsalixService;
            _osFacilities = osFacilities;
            _customizationService = customizationService;
            _trialService = trialService;
            _logger = loggerFactory.CreateLogger<TrialExpirationViewModel>();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Runs before GetBenefits and UpdateProperties, so IsTeams already holds the new value
            // when the change notice is raised.
            _isTeamsProduct =
                _customizationService.GetCustomizations(CustomizableModule.TrialExpirationDialog)
                                     .Contains(CustomizationType.TeamsDialog);

            // The list is built once per navigation; UpdateProperties does not rebuild it, so
            // later license changes alter Title but not Benefits.
            Benefits = new ObservableCollection<TrialBenefits>(GetBenefits());
            UpdateProperties();

            _amplitudeService.AddEvent("Show InAppDialog", new AmplitudeEventProperties { Content = RootTelemetry});

            // Both subscriptions hold references to this instance until OnNavigatedFrom removes
            // them.
            _licenseService.LicenseStatePremiumChanged += OnLicenseStatePremiumChanged;
            _eventAggregator.GetEvent<MainWindowActivated>().Subscribe(OnWindowActivated);
        }
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            _amplitudeService.AddEvent("Close InAppDialog", new AmplitudeEventProperties { Content = RootTelemetry});
            _licenseService.LicenseStatePremiumChanged -= OnLicenseStatePremiumChanged;
            _eventAggregator.GetEvent<MainWindowActivated>().Unsubscribe(OnWindowActivated);
        }

        /// <summary>
        /// False lets the region drop this view model after navigating away, which is why the
        /// handlers are detached in OnNavigatedFrom.
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// Recomputed from the license service on every read, so each later use sees the current
        /// state instead of a cached value.
        /// </summary>
        public bool TrialExpired => _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateExpired;

        /// <summary>
        /// Computed on each read; a change only reaches the view when UpdateProperties raises a
        /// notice for Title.
        /// </summary>
        public string Title =>
            TrialExpired
                ? TranslationService.GetValue("PremiumTrialExpiredTitle")
                : GetTrialExpiringTitle();

        public bool IsTeams => _isTeamsProduct;

        public string TeamsDescription =>
            string.Format(TranslationService.GetValue("TeamsTrialExpiringDescription"), _solsalixService.LongProductName);

        public DelegateCommand<string> CloseCommand => _closeCommand ??= new DelegateCommand<string>(ExecuteCloseCommand);
        public DelegateCommand<string> UpgradeCommand => _upgradeCommand ??= new DelegateCommand<string>(ExecuteUpgradeCommand);

        public DelegateCommand<string> ContinueFreeCommand =>
            _continueFreeCommand ??= new DelegateCommand<string>(ExecuteContinueFreeCommand);

        public ObservableCollection<TrialBenefits> Benefits
        {
            get => _benefits;
            set => SetProperty(ref _benefits, value);
        }

        /// <summary>
        /// Telemetry event for trial status, from the point of view of MB5
        /// </summary>
        private string RootTelemetry =>
            TrialExpired
                ? "TrialExpiredDialog"
                : "TrialExpiringDialog";

        #region Event Handlers
        private void ExecuteCloseCommand(string automationId)
        {
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }
        private void ExecuteUpgradeCommand(string automationId)
        {
            if (TrialExpired)
            {
                // If trial has expired, the only page of the trial dialog is displayed concurrently with announcing the trial to be over.
                _licenseService.EndTrialV2(_LicenseModule.LicenseModule_AntiMalware);
                _amplitudeService.AddEvent("Confirm TrialExpired", new AmplitudeEventProperties
                {
                    Source = $"{RootTelemetry}.{automationId}"
                });
            }

            // Reason codes depend on both flags; for example a Teams product whose trial has not
            // expired yet gets "mb5-teams-dialog-expiring-trial".
            string trialExpiredReasonCode = _isTeamsProduct ? "mb5-teams-dialog-expired-trial" : "mb5-dialog-expired-trial";
            string trialExpiringReasonCode = _isTeamsProduct ? "mb5-teams-dialog-expiring-trial" : "mb5-dialog-expiring-trial";

            // TrialExpired is read again here, after any EndTrialV2 call above, so the code comes
            // from the state at this moment.
            string reasonCode = TrialExpired ? trialExpiredReasonCode : trialExpiringReasonCode;
            string url = _cartUrlService.BuildBuyAppUrl(reasonCode, null);

            // new Uri throws UriFormatException if the built string is not a valid URI, and then
            // no cart event is logged and the modal stays open.
            _osFacilities.OpenUrl(new Uri(url));

            _amplitudeService.AddEvent("Launch Cart", new AmplitudeEventProperties
            {
                Source = $"{RootTelemetry}.{automationId}",
                Url = url
            });

            // Published last, so the browser launch and telemetry both happen before the dialog
            // closes.
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        private void ExecuteContinueFreeCommand(string automationId)
        {
            // Unlike upgrade, this ends the trial on every call, whether or not the trial has
            // expired yet.
            _licenseService.EndTrialV2(_LicenseModule.LicenseModule_AntiMalware);
            _amplitudeService.AddEvent("Confirm TrialExpired", new AmplitudeEventProperties
            {
                Source = $"{RootTelemetry}.{automationId}",
            });

            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Only the expired list carries icons from application resources and marks which benefits
        /// stay in the free tier; just CleansInfectedDevice is marked true. The expiring list uses
        /// the constructor defaults of a null icon and false.
        /// </summary>
        private IEnumerable<TrialBenefits> GetBenefits()
        {
            if(TrialExpired)
            {
                return new List<TrialBenefits>
                       {
                           new TrialBenefits("CleansInfectedDevice", System.Windows.Application.Current.Resources["IconCleanLaptop"], true),
                           new TrialBenefits("PreventsNewThreats", System.Windows.Application.Current.Resources["IconHeartbeatShield"], false),
                           new TrialBenefits("SecurePrivateDocuments", System.Windows.Application.Current.Resources["IconLock"], false),
                           new TrialBenefits("StopsFakeScamWebsites", System.Windows.Application.Current.Resources["IconGlobeShield"], false),
                           new TrialBenefits("BlockHackerAccess", System.Windows.Application.Current.Resources["IconDenied"], false)
                       };
            }

            return new List<TrialBenefits>
            {
                new TrialBenefits("PreventsNewThreats"),
                new TrialBenefits("StopsUnauthorizedAccess"),
                new TrialBenefits("BlocksFakeScamWebsites"),
                new TrialBenefits("AutomaticScansAndCleanDevice"),
                new TrialBenefits("SecuresPrivateDocuments"),
                new TrialBenefits("KeepsYourDeviceRunningSmoothly")
            };
        }

        /// <summary>
        /// A null expiration date skips the day count and gives the generic about-to-end title with
        /// the short product name.
        /// </summary>
        private string GetTrialExpiringTitle()
        {
            if(_licenseService.PremiumTrialExpirationDate == null)
            {
                return string.Format(TranslationService.GetValue("PremiumTrialAboutToEndTitle"), _solsalixService.ShortProductName);
            }

            int daysLeft = _trialService.GetTrialExpirationDays();

            // With daysLeft 5 the title is the "in X days" text formatted with 5; exactly 1 gives
            // the "today" text; 0 or less falls to the "no longer protected" text.
            return daysLeft switch
                   {
                       // For the corner cases (only applies for the very first day and last day of trial, e.g.. April 20 10:35 AM-April 21 10:34 AM & April 27 10:35 AM-April 28 10:34 AM for a 7 day trial
                       > 1 => string.Format(TranslationService.GetValue("YourTrialExpiresInXDays"), daysLeft),
                       1   => TranslationService.GetValue("YourTrialExpiresToday"),
                       _   => TranslationService.GetValue("YourDeviceIsNoLongerProtected")
                   };
        }

        /// <summary>
        /// Description and AutomationId are filled only in the constructor; a with-expression
        /// copies them unchanged, so changing TranslationKey that way leaves them on the old key.
        /// </summary>
        public record TrialBenefits
        {
            public TrialBenefits(string TranslationKey, object IconStyle = null, bool AvailableInFree = false)
            {
                this.TranslationKey = TranslationKey;
                this.IconStyle = IconStyle;
                this.AvailableInFree = AvailableInFree;
                Description = TranslationService.GetValue(TranslationKey);
                // For key "PreventsNewThreats" this gives "labelPreventsNewThreats", a stable id
                // built from the key instead of the translated text.
                AutomationId = "label" + TranslationKey;
            }

            public string TranslationKey { get; init; }
            public object IconStyle { get; init; }
            public bool AvailableInFree { get; init; }

            public string Description { get; }
            public string AutomationId { get; }

            /// <summary>
            /// Deconstructs into the three constructor arguments only; Description and AutomationId
            /// are not included.
            /// </summary>
            public void Deconstruct(out string TranslationKey, out object IconStyle, out bool AvailableInFree)
            {
                TranslationKey = this.TranslationKey;
                IconStyle = this.IconStyle;
                AvailableInFree = this.AvailableInFree;
            }
        }
        #endregion


        #region Notification Handlers

        /// <summary>
        /// Raises notices for computed properties only; Benefits is changed through its setter,
        /// which raises its own notice.
        /// </summary>
        private void UpdateProperties()
        {
            RaisePropertyChanged(nameof(TrialExpired));
            RaisePropertyChanged(nameof(IsTeams));
            RaisePropertyChanged(nameof(Title));
        }

        private void OnWindowActivated() => UpdateProperties();

        private void OnLicenseStatePremiumChanged(_LicenseStateEnum licenseState) => UpdateProperties();

        #endregion

    }
}
