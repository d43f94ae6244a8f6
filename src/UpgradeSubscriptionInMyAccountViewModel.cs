/*
 * Drives a dialog that sends the user to an account page to upgrade and then waits for them to
 * confirm the purchase. The log-in command opens the license service's upgrade link and sets
 * BrowserWasOpened for the view to bind to. The completed-purchase command asks the license
 * service to check the license before closing, while close only logs and closes. Each command logs
 * telemetry under one root name, and KeepAlive false removes the instance from the region after
 * navigating away.
 */
using PelvaZo.Core.Interfaces;
using PelvaZo.Events;
using PelvaZo.Models;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;

namespace PelvaZo.ViewModels
{
    public class UpgradeSubscriptionInMyAccountViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAmplitudeService _amplitudeService;
        private readonly ILicenseService _licenseService;
        private readonly IOSFacilities _osFacilities;

        private DelegateCommand<string> _logInCommand;
        private DelegateCommand<string> _completedPurchaseCommand;
        private DelegateCommand<string> _closeCommand;
        /// <summary>
        /// Starts false and is set only after a link was actually opened; nothing in this class
        /// resets it, so it stays true for the life of the instance.
        /// </summary>
        private bool _browserWasOpened;
        private readonly string _rootTelemetry = "UpgradeSubscriptionInMyAccountDialog";

        public UpgradeSubscriptionInMyAccountViewModel(IEventAggregator eventAggregator, IOSFacilities osFacilities, IAmplitudeService amplitudeService, ILicenseService licenseService)
        {
            _eventAggregator = eventAggregator;
            _amplitudeService = amplitudeService;
            _osFacilities = osFacilities;
            _licenseService = licenseService;
        }

        public DelegateCommand<string> LogInCommand => _logInCommand ??= new DelegateCommand<string>(OnLogInCommand); 

        public DelegateCommand<string> CompletedPurchaseCommand => _completedPurchaseCommand ??= new DelegateCommand<string>(ExecuteCompletedPurchaseCommand);

        public DelegateCommand<string> CloseCommand => _closeCommand ??= new DelegateCommand<string>(ExecuteCloseCommand);

        public bool BrowserWasOpened
        {
            get => _browserWasOpened;
            set => SetProperty(ref _browserWasOpened, value);
        }

        public bool KeepAlive => false;

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _amplitudeService.AddEvent("Show InAppDialog", new AmplitudeEventProperties {Content = _rootTelemetry});
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void OnLogInCommand(string automationId)
        {
            string url = _licenseService.UpgradeLink;

            // A null or empty link leaves the command doing nothing: no browser, no event, and
            // BrowserWasOpened stays false.
            if(!string.IsNullOrEmpty(url))
            {
                _osFacilities.OpenUrl(new Uri(_licenseService.UpgradeLink));
                _amplitudeService.AddEvent("Launch MyAccount", new AmplitudeEventProperties {Source = $"{_rootTelemetry}.{automationId}", Url = url});
                // Set through the property, not the field, so the view receives a change notice.
                BrowserWasOpened = true;
            }
        }
            
        private void ExecuteCloseCommand(string automationId)
        {
            _amplitudeService.AddEvent("Close InAppDialog", new AmplitudeEventProperties {Content = _rootTelemetry, Source = $"{_rootTelemetry}.{automationId}"});
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }

        private void ExecuteCompletedPurchaseCommand(string automationId)
        {
            // Called before the close event is logged and the modal closed, so the license check
            // is requested while the dialog is still the active region member.
            _licenseService.Check();
            _amplitudeService.AddEvent("Close InAppDialog", new AmplitudeEventProperties {Content = _rootTelemetry, Source = $"{_rootTelemetry}.{automationId}"});
            _eventAggregator.GetEvent<CloseSecondaryModalEvent>().Publish();
        }
    }
}
