using PelvaZo.Core.Enums;
using Prism.Regions;

namespace PelvaZo.Navigation
{
    /// <summary>
    /// Shows the pages of the identity area.
    /// </summary>
    public interface IIdentityNavigator
    {
        void NavigateIdentityPage(IdentityPage page, NavigationParameters parameters = null);

        void IdentityOpened();

        void IdentityClosed();

        void HandleIdentityNavigation(IdentityPage page);

        void HandleIdentityNavigation();
    }
}
