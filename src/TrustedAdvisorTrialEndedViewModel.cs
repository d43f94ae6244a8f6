/*
 * Drives a dialog shown after a trial of the trusted advisor feature has ended. OnNavigatedTo logs
 * a show event tagged with the caller-supplied navigation source and fills a fixed list of
 * translated premium-feature title and description pairs. Close and "maybe later" both log a close
 * event and close the modal, and "maybe later" also stores a confirmed flag in settings. "See
 * plans" opens the cart in the browser and logs it, but leaves the dialog open. No event
 * subscriptions are held, so OnNavigatedFrom has nothing to undo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PelvaZo.Core.Interfaces;
using PelvaZo.Events;
using PelvaZo.Models;
using PelvaZo.Services;
using PelvaZo.Services.Dto;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace PelvaZo.ViewModels
{
    public class TrustedAdvisorTrialEndedViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAmplitudeService _amplitudeService;
        private readonly IMBSettings _mbSettings;
        private readonly ICartUrlService _cartUrlService;
        private readonly IOSFacilities _osFacilities;

        private DelegateCommand<string> _closeCommand;
        private DelegateCommand<string> _maybeLaterCommand;
        private DelegateCommand<string> _seePlansCommand;
        /// <summary>
        /// Used both as the event Content and as the prefix of each Source, so a button id
        /// "btnClose" is logged as "dialogAdvisorTrialEnded.btnClose".
        /// </summary>
        private string _rootTelemetry = "dialogAdvisorTrialEnded";
        private ObservableCollection<PremiumFeature> _premiumFeatures = new ObservableCollection<PremiumFeature>();

        public TrustedAdvisorTrialEndedViewModel(
            IEventAggregator eventAggregator,
            IAmplitudeService amplitudeService,
            IMBSettings mbSettings,
            ICartUrlService cartUrlService,
            IOSFacilities osFacilities)
        {
            _eventAggregator = eventAggregator;
            _amplitudeService = amplitudeService;
            _mbSettings = mbSettings;
            _cartUrlService = cartUrlService;
            _osFacilities = osFacilities;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The null-conditional chain gives a null source when the context, its parameters or
            // the "navigationSource" entry is missing, instead of throwing.
            string navigationSource = navigationContext?.Parameters?.GetValue<string>("navigationSource");

            _amplitudeService.AddEvent("Show InAppDialog", new AmplitudeEventProperties
            {
                Content = _rootTelemetry,
                Source = navigationSource
            });

             // Replacing the whole collection through the setter raises a single change notice,
             // and a new list is built on each navigation.
             PremiumFeatures = new ObservableCollection<PremiumFeature>(GetPremiumFeatures());
        }

        public bool KeepAlive => false;
        public DelegateCommand<string> CloseCommand => _closeCommand ??= new DelegateCommand<string>(ExecuteCloseCommand);
        public DelegateCommand<string> MaybeLaterCommand => _maybeLaterCommand ??= new DelegateCommand<string>(ExecuteMaybeLaterCommand);
        public DelegateCommand<string> SeePlansCommand => _seePlansCommand ??= new DelegateCommand<string>(ExecuteSeePlansCommand);
        public ObservableCollection<PremiumFeature> PremiumFeatures
        {
            get => _premiumFeatures;
            set => SetProperty(ref _premiumFeatures, value);
        }

        /// <summary>
        /// Holds text that is already translated; both strings are resolved when GetPremiumFeatures
        /// runs, not when the view binds.
        /// </summary>
        public record PremiumFeature(string Title, string Description);

        #region Event Handlers

        private void ExecuteCloseCommand(string automationId)
        {
            _amplitudeService.AddEvent("Close InAppDialog", new AmplitudeEventProperties()
            {
                Content = _rootTelemetry,
                Source = $"{_rootTelemetry}.{automationId}"
            });
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        private void ExecuteMaybeLaterCommand(string automationId)
        {
            _amplitudeService.AddEvent("Close InAppDialog", new AmplitudeEventProperties()
            {
                Content = _rootTelemetry,
                Source = $"{_rootTelemetry}.{automationId}"
            });

             // Only this path stores TrustedAdvisorTrialEndedConfirmed; closing with the close
             // button logs the same event but leaves the setting untouched.
             _mbSettings.AddOrUpdate<SecurityAdvisorSettings>(x => x.TrustedAdvisorTrialEndedConfirmed = true);

            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        /// <summary>
        /// Does not publish CloseSecondaryModalEvent, so the dialog stays up after the cart opens
        /// and the user still has to close it or pick "maybe later".
        /// </summary>
        private void ExecuteSeePlansCommand(string automationId)
        {
            string url = _cartUrlService.BuildBuyAppUrl("mb5-dialog-TA-trial-ended", null);
            // If the built string is not a valid URI, new Uri throws before the cart event is
            // logged.
            _osFacilities.OpenUrl(new Uri(url));

            _amplitudeService.AddEvent("Launch Cart", new AmplitudeEventProperties()
            {
                Content = _rootTelemetry,
                Source = $"{_rootTelemetry}.{automationId}"
            });
        }
        #endregion

        #region Helpers

        private IEnumerable<PremiumFeature> GetPremiumFeatures()
        {
            return new List<PremiumFeature>
            {
                new PremiumFeature(TranslationService.GetValue("MalwareAndPupProtection"), TranslationService.GetValue("PreventsNewThreats")),
                new PremiumFeature(TranslationService.GetValue("WebProtection"), TranslationService.GetValue("BlocksFakeScamWebsites")),
                new PremiumFeature(TranslationService.GetValue("RansomwareProtection"), TranslationService.GetValue("SecuresPrivateDocuments")),
                new PremiumFeature(TranslationService.GetValue("BruteForceProtectionTA"), TranslationService.GetValue("StopsUnauthorizedRemoteAccess")),
                new PremiumFeature(TranslationService.GetValue("Tamperprotection"), TranslationService.GetValue("PasswordProtectsDraberiaApp")),
                new PremiumFeature(TranslationService.GetValue("AutomaticScans"), TranslationService.GetValue("ScansAndCleansDevice"))
            };
        }

        #endregion
    }
}
