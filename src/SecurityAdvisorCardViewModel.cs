/*
 * Drives a card that shows either a protection score or a scan prompt, and turns card clicks into
 * modal-display events sent through the Prism event aggregator. The constructor hooks aggregator
 * events plus score, license and settings events. Their handlers mostly raise PropertyChanged for
 * computed flags; the score handler copies the new score in. UnsubscribeServicesCommand has to run
 * to detach all of them. Score updates are sent to the SynchronizationContext captured at
 * construction, so the instance relies on being built on a thread that has one.
 */
using Draberia.Protection.Interop;
using PelvaZo.Core.Interfaces;
using PelvaZo.Enums;
using PelvaZo.Events;
using PelvaZo.Extensions;
using PelvaZo.Services;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Threading;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.ViewModels
{
    public class SecurityAdvisorCardViewModel : BindableBase
    {

        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;
        private readonly ISecurityAdvisorService _securityAdvisorService;
        private readonly ITrustedAdvisorScoreService _trustedAdvisorScoreService;
        private readonly IRegionManager _regionManager;
        private readonly IScannerController _scannerController;
        /// <summary>
        /// Subscription tokens from the aggregator, disposed and cleared together in
        /// ExecuteUnsubscribeServices.
        /// </summary>
        private readonly List<IDisposable> _disposables;
        private readonly IMBSettings _mbSettings;

        private DelegateCommand<string> _cardClickedCommand;
        private DelegateCommand<string> _viewDetailsCommand;
        private DelegateCommand _updateScoreCommand;
        private DelegateCommand _unsubscribeServicesCommand;

        private int _score;
        private int _previousScore;

        /// <summary>
        /// Captured by the field initializer, so it is the context of whichever thread constructs
        /// this view model.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
        public SecurityAdvisorCardViewModel(IEventAggregator eventAggregator, ILicenseService licenseService, ISecurityAdvisorService securityAdvisorService, ITrustedAdvisorScoreService trustedAdvisorScoreService, IRegionManager regionManager, IPoliciesService policiesService, IScannerController scannerController, IOSFacilities osFacilities, IMBSettings mbSettings)
        {
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            _securityAdvisorService = securityAdvisorService;
            _trustedAdvisorScoreService = trustedAdvisorScoreService;
            _regionManager = regionManager;
            _scannerController = scannerController;
            _mbSettings = mbSettings;
            // The scan-state handler refreshes the three flags derived from the scanner's last
            // scan time, because HasFirstScan is computed on read and raises nothing by itself.
            _disposables = new List<IDisposable>
            {
                _eventAggregator.GetEvent<MainWindowActivated>().Subscribe(OnMainWindowActivated),
                _eventAggregator.GetEvent<ScanStateOrPhaseChangedEvent>().Subscribe(_ =>
                {
                    RaisePropertyChanged(nameof(HasFirstScan));
                    RaisePropertyChanged(nameof(ShowProtectionScore));
                    RaisePropertyChanged(nameof(ShowScanNow));
                })
            };

            // These three plain events are not in _disposables and are removed one by one in
            // ExecuteUnsubscribeServices.
            _trustedAdvisorScoreService.ScoreUpdated += ExecuteUpdateScoreCommand;
            _licenseService.LicenseStatePremiumChanged += OnLicenseStatePremiumChanged;
            PoliciesService = policiesService;
            // Fixed for the instance's lifetime: false when the OS reports safe mode.
            RunAnimation = !osFacilities.IsSafeMode();
            _mbSettings.SettingsChanged += OnMbSettingsChanged;
        }

        /// <summary>
        /// Any setting change, whatever its id, refreshes the flags that depend on the trial-ended
        /// setting.
        /// </summary>
        private void OnMbSettingsChanged(object _, SettingId id)
        {
            RaisePropertyChanged(nameof(ShowTrialEnded));
            RaisePropertyChanged(nameof(ShowProtectionScore));
            RaisePropertyChanged(nameof(ShowScanNow));
        }

        public DelegateCommand<string> CardClickedCommand =>
            _cardClickedCommand ?? (_cardClickedCommand = new DelegateCommand<string>(ExecuteCardClickedCommand));

        public DelegateCommand<string> ViewDetailsCommand =>
            _viewDetailsCommand ?? (_viewDetailsCommand = new DelegateCommand<string>(ExecuteViewDetailsCommand));

        public DelegateCommand UnsubscribeServicesCommand =>
            _unsubscribeServicesCommand ?? (_unsubscribeServicesCommand = new DelegateCommand(ExecuteUnsubscribeServices));

        /// <summary>
        /// Pulls the service's current score and takes the same path as a ScoreUpdated event.
        /// </summary>
        public DelegateCommand UpdateScoreCommand =>
            _updateScoreCommand ?? (_updateScoreCommand = new DelegateCommand(() =>
            {
                ExecuteUpdateScoreCommand(_trustedAdvisorScoreService.Score);
            }));

        public bool HasFirstScan => _scannerController.GetLastScanTime().HasValue;

        public bool RunAnimation { get; }

        public bool IsLicensed => UiUtils.IsLicensedUser(_licenseService.LicenseStatePremium);

        /// <summary>
        /// The setter also records the value as the service's last seen score, even when
        /// SetProperty finds no change, so the next update reports it as PreviousScore.
        /// </summary>
        public int Score
        {
            get => _score;
            set
            {
                SetProperty(ref _score, value);
                _trustedAdvisorScoreService.UpdateLastSeenScore(value);
            }
        }

        public int PreviousScore
        {
            get => _previousScore;
            set => SetProperty(ref _previousScore, value);
        }

        public IPoliciesService PoliciesService { get; }
        /// <summary>
        /// Reads the settings model on each access and stays true until
        /// TrustedAdvisorTrialEndedConfirmed is set.
        /// </summary>
        public bool ShowTrialEnded =>
            !_mbSettings.GetModel<Services.Dto.SecurityAdvisorSettings>().TrustedAdvisorTrialEndedConfirmed;

        /// <summary>
        /// These two flags never both hold: with the trial-ended view showing, both are false;
        /// otherwise a recorded scan shows the score and no scan shows the scan prompt.
        /// </summary>
        public bool ShowProtectionScore => HasFirstScan && !ShowTrialEnded;

        public bool ShowScanNow => !HasFirstScan && !ShowTrialEnded;

        private void ExecuteCardClickedCommand(string automationId)
        {
            if (ShowTrialEnded)
            {
                OpenTrialEndedModal("cardTrustedAdvisor");
                return;
            }
                
            OpenThisPcTab();
        }

        private void ExecuteViewDetailsCommand(string automationId)
        {
            if (ShowTrialEnded)
            {
                // For automationId "details" the source becomes "cardTrustedAdvisor.details".
                OpenTrialEndedModal($"cardTrustedAdvisor.{automationId}");
                return;
            }

            OpenThisPcTab();
        }

        /// <summary>
        /// Opens the primary modal on its ThisPc tab and tags it with the card as source.
        /// </summary>
        private void OpenThisPcTab()
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("tab", SecurityAdvisorTab.ThisPc);
            navigationParameters.Add("source", "cardTrustedAdvisor");
            _eventAggregator.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.TrustedAdvisor, navigationParameters);
        }

        private void OnMainWindowActivated()
        {
            // The refresh only runs while the details region is registered with the region
            // manager.
            if (_regionManager.Regions.ContainsRegionWithName("SecurityAdvisorDetailsRegion"))
            {
                _securityAdvisorService.UpdateOnDemandStates();
            }
        }

        /// <summary>
        /// Send blocks the caller until the delegate has run on the captured context. PreviousScore
        /// has to be read before Score is set, because the Score setter overwrites LastSeenScore.
        /// For example, last seen 70 and new 85 give PreviousScore 70, Score 85 and LastSeenScore
        /// 85.
        /// </summary>
        private void ExecuteUpdateScoreCommand(int score)
        {
            _synchronizationContext.Send(_ =>
            {
                PreviousScore = _trustedAdvisorScoreService.LastSeenScore;
                Score = score;
            }, null);
        }

        /// <summary>
        /// Calling this again is harmless: removing detached handlers does nothing and the cleared
        /// list has nothing left to dispose.
        /// </summary>
        private void ExecuteUnsubscribeServices()
        {
            _trustedAdvisorScoreService.ScoreUpdated -= ExecuteUpdateScoreCommand;
            _licenseService.LicenseStatePremiumChanged -= OnLicenseStatePremiumChanged;
            _mbSettings.SettingsChanged -= OnMbSettingsChanged;
            _disposables.ForEach(x => x?.Dispose());
            _disposables.Clear();
        }

        /// <summary>
        /// The new state is ignored, because IsLicensed reads the service again when bound.
        /// </summary>
        private void OnLicenseStatePremiumChanged(_LicenseStateEnum licenseState)
        {
            RaisePropertyChanged(nameof(IsLicensed));
        }

        /// <summary>
        /// The source string is passed under the "navigationSource" key and defaults to empty.
        /// </summary>
        private void OpenTrialEndedModal(string amplitudeSource = "")
        { 
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("navigationSource", amplitudeSource);
            _eventAggregator.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.TrustedAdvisorTrialEnded, navigationParameters);
        }
    }
}
