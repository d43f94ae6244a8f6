using System.Collections.Generic;
using System.Threading;
using PelvaZo.Core.Enums;
using PelvaZo.Services;
using Prism.Regions;

namespace PelvaZo.Navigation
{
    /// <summary>
    /// Shows the identity pages in the identity region. While the identity area is closed it only
    /// remembers the page asked for, which HandleIdentityNavigation() shows on the next visit.
    /// </summary>
    public class IdentityNavigator : IIdentityNavigator
    {
        private static readonly Dictionary<IdentityPage, string> PageViews = new()
        {
            { IdentityPage.Initial, "IdentityDetailsView" },
            { IdentityPage.Main, "IdentityDetailsView" },
            { IdentityPage.Landing, "IdentityDetailsView" },
            { IdentityPage.Email, "IdentityEmailEntryView" },
            { IdentityPage.SetupAccountPin, "IdentityScanInProgressView" },
            { IdentityPage.Results, "IdentityScanResultsView" },
            { IdentityPage.Error, "IdentityScanErrorView" }
        };

        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Captured at construction, so the navigator must be built on the UI thread.
        /// </summary>
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        private IdentityPage _page = IdentityPage.Initial;
        private bool _isIdentityOpen;

        public IdentityNavigator(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void NavigateIdentityPage(IdentityPage page, NavigationParameters parameters = null)
        {
            _page = page;
            if (!_isIdentityOpen)
                return;

            void Navigate(object _) => _regionManager.RequestNavigate(RegionNames.IdentityRegion, PageViews[page], parameters);

            if (_uiContext == null || _uiContext == SynchronizationContext.Current)
                Navigate(null);
            else
                _uiContext.Send(Navigate, null);
        }

        public void IdentityOpened() => _isIdentityOpen = true;

        public void IdentityClosed() => _isIdentityOpen = false;

        public void HandleIdentityNavigation(IdentityPage page) => NavigateIdentityPage(page);

        public void HandleIdentityNavigation() => NavigateIdentityPage(_page);
    }
}
