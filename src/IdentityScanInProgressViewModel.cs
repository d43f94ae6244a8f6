/*
 * Runs the identity scan page. On arrival it shows the first of six translated progress messages
 * and starts a three-second auto-reset timer that rotates through them. When an access token was
 * passed in, it also logs a start event and fetches scan results in the background. A successful
 * result is stored in the shared identity cache, and the user moves to the results page. A failure
 * moves to the error page with the error text as navigationReason. The timer is disposed when the
 * user leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelvaZo.Core.Enums;
using PelvaZo.Core.Identity;
using PelvaZo.Core.Interfaces;
using PelvaZo.Extensions;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Identity;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace PelvaZo.ViewModels
{
    public class IdentityScanInProgressViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        #region fields
        private readonly IAmplitudeService _amplitudeService;

        private readonly ITimerService _timerService;

        private readonly IIdentityApi _identityApi;

        private readonly IIdentityNavigator _identityNavigator;

        private readonly IIdentityCacheService _identityCacheService;

        private string _accessToken;

        private IDisposable _timer;

        private string _scanInProgressStep;

        private int _scanInProgressStepIndex;

        /// <summary>
        /// Messages are translated once, when the instance is created; this list order is the
        /// display order, and index 0 is shown first.
        /// </summary>
        private readonly List<string> _scanInProgressSteps = new()
        {
            TranslationService.GetValue("ScouringDataBreaches"),
            TranslationService.GetValue("SearchingSSNExposure"),
            TranslationService.GetValue("IdentifyingExposedPasswords"),
            TranslationService.GetValue("ReviewingFinancialExposure"),
            TranslationService.GetValue("EvaluatingLocationTracking"),
            TranslationService.GetValue("AnalyzingSocialMediaAccounts")
        };
        #endregion

        public IdentityScanInProgressViewModel(IAmplitudeService amplitudeService, ITimerService timerService, IIdentityApi identityApi, IIdentityNavigator identityNavigator, IIdentityCacheService identityCacheService)
        {
            _amplitudeService = amplitudeService;
            _timerService = timerService;
            _identityApi = identityApi;
            _identityNavigator = identityNavigator;
            _identityCacheService = identityCacheService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _scanInProgressStepIndex = 0;
            ScanInProgressStep = _scanInProgressSteps[_scanInProgressStepIndex];

            // The timer starts before the token check, so the messages rotate even when no token
            // was given and no scan runs.
            _timer = _timerService.CreateAutoResetTimer(TimeSpan.FromSeconds(3), UpdateScanInProgressStep);

            _accessToken = navigationContext?.Parameters?.GetValue<string>("accessToken");
            if (_accessToken == null)
            {
                // Without a token, no event is logged and no scan starts; the page just keeps
                // rotating its messages.
                return;
            }

            var amplitudeSource = navigationContext?.Parameters?.GetValue<string>("navigationSource");

            _amplitudeService.AddEvent("Start DFPScan", new AmplitudeEventProperties
            {
                Source = amplitudeSource
            });

            // The task is not awaited, so OnNavigatedTo returns at once and StartScan later moves
            // to the results or error page on its own.
            Task.Run(async () => await StartScan());
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Disposing stops further step updates; the null check covers an instance that never
            // received OnNavigatedTo.
            _timer?.Dispose();
        }

        public bool KeepAlive => false;

        public string ScanInProgressStep
        {
            get => _scanInProgressStep;
            set => SetProperty(ref _scanInProgressStep, value);
        }

        private async Task StartScan()
        {
            var identityGetScanResults = new IdentityGetScanResults
            {
                AccessToken = _accessToken
            };
            var result = await _identityApi.GetScanResults(identityGetScanResults);

            if (result.Success)
            {
                // Results are cached before navigating, so the passwords and personal information
                // pages, which read IdentityScanResults from the cache, have data when they load.
                _identityCacheService.UpdateScanResults(result.Response.IdentityScanResultsDto);
                _identityNavigator.NavigateIdentityPage(IdentityPage.Results);
            }
            else
            {
                _identityNavigator.NavigateIdentityPage(IdentityPage.Error, new NavigationParameters
                {
                    { "navigationReason", result.Error.ToString() }
                });
            }
        }

        private void UpdateScanInProgressStep()
        {
            // The index wraps with modulo: with six steps, index 5 becomes (5 + 1) % 6 = 0, so the
            // first message shows again.
            _scanInProgressStepIndex = (_scanInProgressStepIndex + 1) % _scanInProgressSteps.Count;
            ScanInProgressStep = _scanInProgressSteps[_scanInProgressStepIndex];
        }
    }
}
