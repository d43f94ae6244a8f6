/*
 * Exercises the main navigation bar view model: which page it reports and navigates to, whether
 * its first visit to identity is saved, when the claim-trial button appears, and what source it
 * attaches when it opens the trial tips. License state and customization JSON are given to the
 * Harness before the bar is created.
 */
using System.Linq;
using Draberia.Protection.Interop;
using PelvaZo.Core.Enums;
using PelvaZo.Core.Events;
using PelvaZo.Enums;
using PelvaZo.Events;
using PelvaZo.Services.Dto;
using PelvaZo.ViewModels;
using Prism.Regions;
using Xunit;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Tests
{
    public class MainNavigationBarTests
    {
        [Fact]
        public void TheFirstVisitToIdentityIsStoredOnce()
        {
            using var app = new Harness();
            var bar = app.Create<MainNavigationBarViewModel>();
            var pages = app.Record<MainContentRegionNavigationRequested, IMainContentRegionNavigationParams>();
            var stored = 0;
            // The handler counts only ApplicationSettings changes, so other settings saved during
            // navigation do not affect the expected count of one.
            app.Settings.SettingsChanged += (_, id) => stored += id == SettingId.ApplicationSettings ? 1 : 0;

            bar.ShowIdentityCommand.Execute("buttonIdentity");
            bar.ShowDashboardCommand.Execute("buttonDashboard");
            // Visiting identity twice saves the seen flag on the first visit only. A second bar
            // created afterwards reads the flag back from settings, and every visit still
            // publishes its page in order.
            bar.ShowIdentityCommand.Execute("buttonIdentity");

            Assert.Equal(1, stored);
            Assert.True(app.Settings.GetModel<ApplicationSettings>().IdentitySeen);
            Assert.True(app.Create<MainNavigationBarViewModel>().IdentitySeen);
            Assert.Equal(new[] { MainNavigationPage.Identity, MainNavigationPage.Dashboard, MainNavigationPage.Identity }, pages.Select(p => p.NavigationPage));
            Assert.Equal(MainNavigationPage.Identity, bar.MainNavigationPage);
        }

        /// <summary>
        /// The button needs all three conditions: a trial is available, the state is None rather
        /// than TrialExpired, and there is no HidePremiumUtilities entry under NavigationBar in the
        /// customization JSON.
        /// </summary>
        [Theory]
        [InlineData(true, _LicenseStateEnum.LicenseStateNone, "{}", true)]
        [InlineData(false, _LicenseStateEnum.LicenseStateNone, "{}", false)]
        [InlineData(true, _LicenseStateEnum.LicenseStateTrialExpired, "{}", false)]
        [InlineData(true, _LicenseStateEnum.LicenseStateNone, "{ \"NavigationBar\": [ \"HidePremiumUtilities\" ] }", false)]
        public void TheClaimTrialButtonShowsWhileATrialCanStart(bool trialAvailable, _LicenseStateEnum state, string customizations, bool shown)
        {
            using var app = new Harness(customizations);
            app.License.SetLicense(state, trialAvailable: trialAvailable);

            Assert.Equal(shown, app.Create<MainNavigationBarViewModel>().ShowClaimTrialButton);
        }

        [Fact]
        public void ClaimTrialOpensTheTipsWithItsSource()
        {
            using var app = new Harness();
            var bar = app.Create<MainNavigationBarViewModel>();
            var modals = app.Record<DisplaySecondaryModalEvent, ISecondaryModalEventPayload>();

            // OnNavigatedTo with a page parameter sets the bar's current page, and the later
            // claim-trial command leaves it unchanged. The command's source argument is sent
            // prefixed with NavBar.
            bar.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "page", MainNavigationPage.Settings } }));
            bar.ClaimTrialCommand.Execute("buttonClaimTrial");

            Assert.Equal(MainNavigationPage.Settings, bar.MainNavigationPage);
            Assert.Equal(SecondaryModalType.ClaimTrialTipsWindow, modals.Single().ModalType);
            Assert.Equal("NavBar.buttonClaimTrial", modals.Single().NavigationParameters.GetValue<string>("navigationSource"));
        }
    }
}
