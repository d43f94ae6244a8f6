/*
 * Hosts the scan-report page and, on arrival, loads the category menu view into its results region
 * with a telemetry source built from this page's name. Its bound properties read the cached scan
 * results and license state, and GetFootprintResult chooses the headline text while also setting
 * BreachesFound. Two commands open external pages in the browser. Starting another scan, or
 * confirming exit in a dialog, clears the identity cache before the navigator moves to the main or
 * landing page. Each command records an analytics event whose source includes the automation id it
 * receives; Done does so only after exit is confirmed.
 */
using PelvaZo.Core.Enums;
using PelvaZo.Core.Identity;
using PelvaZo.Core.Interfaces;
using PelvaZo.Extensions;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Builders;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using PelvaZo.Views;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;

namespace PelvaZo.ViewModels
{
    public class IdentityScanResultsViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IAmplitudeService _amplitudeService;
        private readonly IRegionManager _regionManager;
        private readonly IIdentityCacheService _identityCacheService;
        private readonly ILicenseService _licenseService;
        private readonly IOSFacilities _osFacilities;
        private readonly IEnvironmentService _environmentService;
        private readonly IIdentityNavigator _identityNavigator;
        private readonly IDialogService _dialogService;
        private DelegateCommand<string> _takeActionCommand;
        private DelegateCommand<string> _manageIdentityCommand;
        private DelegateCommand<string> _startAnotherScanCommand;
        private DelegateCommand<string> _doneCommand;

        /// <summary>
        /// Prefix for telemetry sources; an automation id of "x" yields the source
        /// "pageDFPScanReport.x".
        /// </summary>
        private readonly string _rootTelemetry = "pageDFPScanReport";

        public IdentityScanResultsViewModel(IAmplitudeService amplitudeService, IRegionManager regionManager, ILicenseService licenseService, IIdentityCacheService identityCacheService, IOSFacilities osFacilities, IEnvironmentService environmentService, IIdentityNavigator identityNavigator, IDialogService dialogService)
        {
            _amplitudeService = amplitudeService;
            _regionManager = regionManager;
            _identityCacheService = identityCacheService;
            _licenseService = licenseService;
            _osFacilities = osFacilities;
            _environmentService = environmentService;
            _identityNavigator = identityNavigator;
            _dialogService = dialogService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The child view receives "flowDFPScan.pageDFPScanReport" and reads it back in its own
            // OnNavigatedTo.
            _regionManager.RequestNavigate(RegionNames.IdentityScanResultsRegion, nameof(IdentityScanResultsInfoView), new NavigationParameters()
            {
                { "navigationSource", "flowDFPScan." + _rootTelemetry }
            });
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Allow this ViewModel instance to be part of the Region
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Removes the category menu view so it is rebuilt from the cache on the next visit.
            _regionManager.RemoveActiveViewByRegionName(RegionNames.IdentityScanResultsRegion);
        }

        /// <summary>
        /// Null-safe on the scan results, unlike GetFootprintResult, which dereferences them
        /// directly.
        /// </summary>
        public string Email => _identityCacheService.IdentityScanResults?.Email;

        public bool KeepAlive => false;

        public bool HasIdentityFeatures => _licenseService.HasIdentityFeatures;

        /// <summary>
        /// Computed on every read, and each read also sets BreachesFound.
        /// </summary>
        public string FootprintResult => GetFootprintResult();

        /// <summary>
        /// Has a plain setter with no change notification, so its value is current only after
        /// FootprintResult has been read.
        /// </summary>
        public bool BreachesFound { get; set; }

        public DelegateCommand<string> TakeActionCommand => _takeActionCommand = _takeActionCommand ?? new DelegateCommand<string>(ExecuteTakeActionCommand);

        public DelegateCommand<string> ManageIdentityCommand => _manageIdentityCommand = _manageIdentityCommand ?? new DelegateCommand<string>(ExecuteManageIdentityCommand);

        public DelegateCommand<string> StartAnotherScanCommand => _startAnotherScanCommand = _startAnotherScanCommand ?? new DelegateCommand<string>(ExecuteStartAnotherScan);

        public DelegateCommand<string> DoneCommand => _doneCommand = _doneCommand ?? new DelegateCommand<string>(ExecuteDoneCommand);

        private string GetFootprintResult()
        {
            // A missing list counts as empty. Exposed accounts count toward the total alongside
            // breaches, for example 2 breaches plus 1 account gives 3.
            int breachCount = (_identityCacheService.IdentityScanResults.DataBreaches?.Count ?? 0) + (_identityCacheService.IdentityScanResults.Accounts?.Count ?? 0);

            // With any exposure, licensed users get the exposure-history wording and others get
            // the exposed wording; zero gives the not-exposed wording.
            if (breachCount > 0)
            {
                BreachesFound = true;
                if (HasIdentityFeatures)
                {
                    return TranslationService.GetValue("YourDataExposureHistory");
                }
                else
                {
                    return TranslationService.GetValue("YourDataIsExposed");
                }
            }
            else
            {
                BreachesFound = false;
                return TranslationService.GetValue("YourDataIsNotExposed");
            }
        }

        private void ExecuteTakeActionCommand(string automationId)
        {
            // The link carries the source marker, this machine's id and a fixed varID query
            // parameter, all appended before Build.
            var url = new MbUrlBuilder("https://links.vendor.example/link/dfp-takeaction");
            url.AddSourceMbWin();
            url.AddMachineId(_licenseService.MachineId);
            url.AddAdditionalQueryParameters(new Dictionary<string, string>
            {
                { "varID", "mb5-identity-takeaction" }
            });
            string toOpen = url.Build();
            _osFacilities.OpenUrl(new Uri(toOpen));
            // The event records the exact URL that was opened.
            _amplitudeService.AddEvent("Launch Page", new AmplitudeEventProperties() { Source = _rootTelemetry + "." + automationId, Content = "Identity DFP Result", Url = toOpen});
        }

        private void ExecuteManageIdentityCommand(string automationId)
        {
            // The account page address comes from the environment service rather than being built
            // here.
            string url = _environmentService.MyAccountURL;
            _osFacilities.OpenUrl(new Uri(url));
            _amplitudeService.AddEvent("Launch MyAccount", new AmplitudeEventProperties() { Source = _rootTelemetry + "." + automationId, Url = url});
        }

        private void ExecuteStartAnotherScan(string automationId)
        {
            _amplitudeService.AddEvent("Close DFPScanReport", new AmplitudeEventProperties() { Source = automationId});
            // The cache is cleared before navigating so the main page does not see the previous
            // results.
            _identityCacheService.ResetCache();
            _identityNavigator.NavigateIdentityPage(IdentityPage.Main);
        }

        private void ExecuteDoneCommand(string automationId)
        {
            // The primary Exit button maps to OK and the secondary Stay button to Cancel; the
            // callback below acts only on OK.
            var parameters = new DialogParameters
            {
                { "header", TranslationService.GetValue("AreYouSureYouWantToExit") },
                { "body", TranslationService.GetValue("AreYouSureYouWantToExitDescription") },
                { "buttonTextPrimary", TranslationService.GetValue("Exit") },
                { "buttonTextSecondary", TranslationService.GetValue("Stay") },
                { "buttonResultPrimary", ButtonResult.OK },
                { "buttonResultSecondary", ButtonResult.Cancel },
                { "title", TranslationService.GetValue("AreYouSureYouWantToExit") },
                { "height", 216 },
                { "width", 488},
                { "automationID", "dialogDfpExitScan" }
            };

            // The callback runs when the dialog closes; any result other than OK leaves the user
            // on the report.
            _dialogService.ShowDialog(nameof(SimpleDialog), parameters, (r) =>
            {
                if (r.Result == ButtonResult.OK)
                {
                    _amplitudeService.AddEvent("Close DFPScanReport", new AmplitudeEventProperties() { Source = automationId});
                    _identityCacheService.ResetCache();
                    _identityNavigator.NavigateIdentityPage(IdentityPage.Landing);
                }
            });
        }
    }
}
