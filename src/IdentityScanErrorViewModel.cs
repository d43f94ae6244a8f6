/*
 * Backs the scan failure page. On arrival it logs a failure event if the navigation carried a
 * reason, and its single command sends the user back to the email entry step to try again.
 */
using PelvaZo.Core.Enums;
using PelvaZo.Navigation;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace PelvaZo.ViewModels
{
    public class IdentityScanErrorViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IAmplitudeService _amplitudeService;

        private readonly IIdentityNavigator _identityNavigator;

        private DelegateCommand<string> _startOverCommand;

        public IdentityScanErrorViewModel(IAmplitudeService amplitudeService, IIdentityNavigator identityNavigator)
        {
            _amplitudeService = amplitudeService;
            _identityNavigator = identityNavigator;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Null-conditional access tolerates a missing context or parameter set. The
            // scan-in-progress page passes the API error as text under this key, and an arrival
            // without that key logs nothing.
            var navigationReason = navigationContext?.Parameters?.GetValue<string>("navigationReason");
            if (navigationReason != null)
            {
                _amplitudeService.AddEvent("Fail DFPScan", new AmplitudeEventProperties
                {
                    Reason = navigationReason
                });
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public DelegateCommand<string> StartOverCommand => _startOverCommand ?? (_startOverCommand = new DelegateCommand<string>(OnStartOverCommand));

        public bool KeepAlive => false;

        /// <summary>
        /// Unlike the email page's back command, this does not reset the identity cache, so the
        /// email page reloads whatever address the cache still holds.
        /// </summary>
        private void OnStartOverCommand(string automationId)
        {
            _identityNavigator.NavigateIdentityPage(IdentityPage.Email);
        }
    }
}
