/*
 * Shows a menu of five scan-result categories, each with an item count taken from the cached
 * identity scan results, and fills a detail region from the chosen category. On arrival it reads
 * the navigation source parameter, rebuilds the category list from the cache and selects the first
 * category straight away, so a detail view appears without user input. Each selection logs an
 * analytics event and marks that category alone as selected. It then navigates the detail region
 * to the category's own view, or to a shared not-found view with translated texts when the count
 * is zero. Leaving the view removes the active detail view.
 */
using PelvaZo.Core.Enums;
using PelvaZo.Core.Identity;
using PelvaZo.Extensions;
using PelvaZo.Models.Identity;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;
using PelvaZo.Views;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;

namespace PelvaZo.ViewModels
{
    public class IdentityScanResultsInfoViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IRegionManager _regionManager;
        private readonly IAmplitudeService _amplitudeService;
        private readonly IIdentityCacheService _identityCacheService;
        private DelegateCommand<IdentityScanResultsCategoryViewModel> _menuCommand;
        private List<IdentityScanResultsCategoryViewModel> _scanResultsCategories;
        /// <summary>
        /// Telemetry path handed in by the parent page; it is forwarded only when navigating to the
        /// data breaches view.
        /// </summary>
        private string _navigationSource = string.Empty;

        public IdentityScanResultsInfoViewModel(IRegionManager regionManager, IAmplitudeService amplitudeService, IIdentityCacheService identityCacheService)
        {
            _regionManager = regionManager;
            _amplitudeService = amplitudeService;
            _identityCacheService = identityCacheService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // If the context or its parameters are null, the null-conditional chain yields null,
            // so the field becomes null rather than keeping its empty default.
            _navigationSource = navigationContext?.Parameters?.GetValue<string>("navigationSource");
            // Must run before the next line: ExecuteMenuCommand and SetButtonSelected read
            // _scanResultsCategories, which is null until it is built here.
            InitializeCategories();
            // Index 0 is the data breaches entry because of the list order in
            // InitializeCategories, so every visit opens on data breaches.
            ExecuteMenuCommand(_scanResultsCategories[0]);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for any navigation request to this
            // view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clears the detail region so the last category view does not stay active after this
            // menu is left.
            _regionManager.RemoveActiveViewByRegionName(RegionNames.IdentityItemsDetailsRegion);
        }

        public List<IdentityScanResultsCategoryViewModel> Categories => _scanResultsCategories;

        /// <summary>
        /// With KeepAlive false, Prism removes this view from its region once it is deactivated.
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// Created on the first read and reused on later reads, so bindings always see the same
        /// command instance.
        /// </summary>
        public DelegateCommand<IdentityScanResultsCategoryViewModel> MenuCommand => _menuCommand = _menuCommand ?? new DelegateCommand<IdentityScanResultsCategoryViewModel>(ExecuteMenuCommand);

        private void InitializeCategories()
        {
            // The scan results object itself is not null-checked here; only the individual lists
            // are.
            IdentityScanResultsModel scanResults = _identityCacheService.IdentityScanResults;
            // Any of these lists may be null, which counts as zero below; for example a null Ssns
            // list gives an SSN count of 0, so selecting SSN later shows the not-found view.
            List<DataBreachViewModel> dataBreaches = scanResults.DataBreaches;
            List<PersonalInformationItemViewModel> scanResultPersonalInformation = scanResults.PersonalInformationItems;
            List<PersonalInformationItemViewModel> scanResultSsns = scanResults.Ssns;
            List<PasswordViewModel> scanResultPasswords = scanResults.Passwords;
            List<AccountViewModel> scanResultAccounts = scanResults.Accounts;

            // The order here sets the menu order and makes data breaches the first, default
            // selection.
            _scanResultsCategories = new List<IdentityScanResultsCategoryViewModel>
            {
                new IdentityScanResultsCategoryViewModel(IdentityScanResultCategoryName.DataBreaches, dataBreaches?.Count ?? 0),
                new IdentityScanResultsCategoryViewModel(IdentityScanResultCategoryName.SSN, scanResultSsns?.Count ?? 0),
                new IdentityScanResultsCategoryViewModel(IdentityScanResultCategoryName.Passwords, scanResultPasswords?.Count ?? 0),
                new IdentityScanResultsCategoryViewModel(IdentityScanResultCategoryName.PersonalInformation, scanResultPersonalInformation?.Count ?? 0),
                new IdentityScanResultsCategoryViewModel(IdentityScanResultCategoryName.Accounts, scanResultAccounts?.Count ?? 0)
            };
            // Categories has no setter, so the change is raised by hand for the bound menu to pick
            // up the rebuilt list.
            RaisePropertyChanged(nameof(Categories));
        }

        private void ExecuteMenuCommand(IdentityScanResultsCategoryViewModel category)
        {
            // Built for every call but passed only on the data breaches and default navigations.
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("navigationSource", _navigationSource);

            // Each named case follows the same steps: log the event, mark the selection, then pick
            // either the not-found view or the category view.
            switch (category.Name)
            {
                case IdentityScanResultCategoryName.DataBreaches:
                    _amplitudeService.AddEvent("Show DFPScanReport", new AmplitudeEventProperties() { Content = "dataBreaches" });
                    SetButtonSelected(category.Name);
                    // Count is the value captured when the categories were built, not a fresh read
                    // of the cache.
                    if (category.Count == 0)
                    {
                        ShowResultsNotFound(TranslationService.GetValue("NoDataBreachesFound"), TranslationService.GetValue("DataBreachesDescription"), TranslationService.GetValue("NoDataBreachesFoundDescription"));
                        return;
                    }
                    _regionManager.RequestNavigate(RegionNames.IdentityItemsDetailsRegion, nameof(IdentityDataBreachesView), navigationParameters);
                    break;
                case IdentityScanResultCategoryName.SSN:
                    _amplitudeService.AddEvent("Show DFPScanReport", new AmplitudeEventProperties() { Content = "SSN" });
                    SetButtonSelected(category.Name);
                    if (category.Count == 0)
                    {
                        ShowResultsNotFound(TranslationService.GetValue("NoSsnFound"), TranslationService.GetValue("SsnDescription"), TranslationService.GetValue("NoSsnFoundDescription"));
                        return;
                    }
                    _regionManager.RequestNavigate(RegionNames.IdentityItemsDetailsRegion, nameof(IdentitySsnView));
                    break;
                case IdentityScanResultCategoryName.Passwords:
                    _amplitudeService.AddEvent("Show DFPScanReport", new AmplitudeEventProperties() { Content = "Passwords" });
                    SetButtonSelected(category.Name);
                    if (category.Count == 0)
                    {
                        ShowResultsNotFound(TranslationService.GetValue("NoPasswordsFound"), TranslationService.GetValue("PasswordsDescription"), TranslationService.GetValue("NoPasswordsFoundDescription"));
                        return;
                    }
                    _regionManager.RequestNavigate(RegionNames.IdentityItemsDetailsRegion, nameof(IdentityPasswordsView));
                    break;
                case IdentityScanResultCategoryName.PersonalInformation:
                    _amplitudeService.AddEvent("Show DFPScanReport", new AmplitudeEventProperties() { Content = "PersonalInformation" });
                    SetButtonSelected(category.Name);
                    if (category.Count == 0)
                    {
                        ShowResultsNotFound(TranslationService.GetValue("NoPersonalInformationFound"), TranslationService.GetValue("PersonalInformationDescription"), TranslationService.GetValue("NoPersonalInformationFoundDescription"));
                        return;
                    }
                    _regionManager.RequestNavigate(RegionNames.IdentityItemsDetailsRegion, nameof(IdentityPersonalInformationView));
                    break;
                case IdentityScanResultCategoryName.Accounts:
                    _amplitudeService.AddEvent("Show DFPScanReport", new AmplitudeEventProperties() { Content = "Accounts" });
                    SetButtonSelected(category.Name);
                    if (category.Count == 0)
                    {
                        ShowResultsNotFound(TranslationService.GetValue("NoAccountsFound"), TranslationService.GetValue("AccountsDescription"), TranslationService.GetValue("NoAccountsFoundDescription"));
                        return;
                    }
                    _regionManager.RequestNavigate(RegionNames.IdentityItemsDetailsRegion, nameof(IdentityAccountsView));
                    break;
                // The fallback navigates to the data breaches view without logging an event or
                // changing the selection.
                default:
                    _regionManager.RequestNavigate(RegionNames.IdentityItemsDetailsRegion, nameof(IdentityDataBreachesView), navigationParameters);
                    break;
            }
        }

        /// <summary>
        /// The three texts are handed to the not-found view under the keys header, description and
        /// details.
        /// </summary>
        private void ShowResultsNotFound(string header, string description, string details) => _regionManager.RequestNavigate(RegionNames.IdentityItemsDetailsRegion, nameof(IdentityCategoryResultsNotFoundView), new NavigationParameters
        {
            { "header", header },
            { "description", description },
            { "details", details }
        });

        private void SetButtonSelected(IdentityScanResultCategoryName name)
        {
            foreach (var item in _scanResultsCategories)
            {
                // Assigning every item, rather than only the new one, also clears the previously
                // selected category.
                item.IsSelected = item.Name == name;
            }
        }
    }
}
