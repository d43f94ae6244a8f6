/*
 * Describes what the main content region should show, and the Prism event that carries it. The
 * base record names the main page, while the derived records fix it to Identity or Settings and
 * add the sub-page. A subscriber can therefore switch on NavigationPage and then test for the
 * derived type to read the sub-page.
 */
using PelvaZo.Core.Enums;
using Prism.Events;

namespace PelvaZo.Core.Events
{
    /// <summary>
    /// Which page the main content region shows.
    /// </summary>
    public interface IMainContentRegionNavigationParams
    {
        /// <summary>
        /// Created once and shared. Identity() and Settings() build a new record on each call;
        /// being records, they still compare equal by value.
        /// </summary>
        static IMainContentRegionNavigationParams Dashboard { get; } = new MainContentRegionNavigationParams(MainNavigationPage.Dashboard);

        MainNavigationPage NavigationPage { get; }

        /// <summary>
        /// Identity navigation always starts at the Initial page, which IdentityNavigator maps to
        /// IdentityDetailsView.
        /// </summary>
        static IMainContentRegionNavigationParams Identity() => new IdentityMainContentRegionNavigationParams(IdentityPage.Initial);

        /// <summary>
        /// default is SettingsPage's zero value, since the enum has no named members.
        /// </summary>
        static IMainContentRegionNavigationParams Settings() => new SettingsMainContentRegionNavigationParams(default);
    }

    public record MainContentRegionNavigationParams(MainNavigationPage NavigationPage) : IMainContentRegionNavigationParams;

    public record IdentityMainContentRegionNavigationParams(IdentityPage IdentityPage) : MainContentRegionNavigationParams(MainNavigationPage.Identity);

    public record SettingsMainContentRegionNavigationParams(SettingsPage SettingsPage) : MainContentRegionNavigationParams(MainNavigationPage.Settings);

    public class MainContentRegionNavigationRequested : PubSubEvent<IMainContentRegionNavigationParams>
    {
    }
}
