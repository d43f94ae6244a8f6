/*
 * Exposes the passwords found by the last identity scan, read directly from the shared identity
 * cache on each get, together with a ShowInfo flag the view can bind to reveal or mask sensitive
 * values. Two commands switch the flag on and off.
 */
using PelvaZo.Models.Identity;
using PelvaZo.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;

namespace PelvaZo.ViewModels
{
    public class IdentityPasswordsViewModel : BindableBase, INavigationAware
    {
        private readonly IIdentityCacheService _identityCacheService;

        private DelegateCommand _showSensitiveInfoCommand;

        private DelegateCommand _hideSensitiveInfoCommand;

        private bool _showInfo;

        public IdentityPasswordsViewModel(IIdentityCacheService identityCacheService)
        {
            _identityCacheService = identityCacheService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The class does not implement IRegionMemberLifetime, so Prism may reuse this
            // instance; resetting here hides values that were revealed on an earlier visit.
            ShowInfo = false;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        public DelegateCommand ShowSensitiveInfoCommand => _showSensitiveInfoCommand ?? (_showSensitiveInfoCommand = new DelegateCommand(ExecuteShowSensitiveInfoCommand));

        public DelegateCommand HideSensitiveInfoCommand => _hideSensitiveInfoCommand ?? (_hideSensitiveInfoCommand = new DelegateCommand(ExecuteHideSensitiveInfoCommand));

        /// <summary>
        /// No change notification is raised for this property, so the binding sees new scan results
        /// only when it reads the property again.
        /// </summary>
        public List<PasswordViewModel> Passwords => _identityCacheService.IdentityScanResults.Passwords;

        public bool ShowInfo
        {
            get => _showInfo;
            set => SetProperty(ref _showInfo, value);
        }

        private void ExecuteShowSensitiveInfoCommand()
        {
            ShowInfo = true;
        }

        private void ExecuteHideSensitiveInfoCommand()
        {
            ShowInfo = false;
        }
    }
}
