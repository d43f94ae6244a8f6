/*
 * Checks how the main window view model reacts to window, scan, license, settings and navigation
 * events. It decides which views go into the header, the navigation bar, the content region and
 * three modal regions, and keeps a displayed flag for each modal layer. The Harness records each
 * region navigation request, so the tests check both the order of targets in each region and the
 * parameters passed. When MainWindowOpened is published, onboarding progress in
 * ApplicationSettings and the ForcedKeyActivation customization choose between the welcome,
 * premium and dashboard paths; the same two inputs also gate the update check.
 */
using System.Linq;
using System.Threading;
using Draberia.Protection.Interop;
using PelvaZo.Core.Enums;
using PelvaZo.Core.Events;
using PelvaZo.Enums;
using PelvaZo.Events;
using PelvaZo.Services.Dto;
using PelvaZo.Stubs;
using PelvaZo.ViewModels;
using Xunit;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Customization JSON that turns on forced key activation; it is passed to the Harness to
        /// build a window on that path.
        /// </summary>
        private const string ForcedKeyActivation = "{ \"Activation\": [ \"ForcedKeyActivation\" ] }";

        [Fact]
        public void FirstRunOnTheUnpaidLicenceShowsTheWelcomeScreenAndPremiumOffer()
        {
            using var app = new Harness();
            var window = app.Create<MainWindowViewModel>();

            // With no onboarding count stored and the default license, opening the window shows
            // the welcome screen with the premium offer as a secondary modal. It fills the header
            // and bar and navigates no content.
            app.Events.GetEvent<MainWindowOpened>().Publish();

            Assert.True(window.IsWelcomeScreenDisplayed);
            Assert.True(window.IsSecondaryModalDisplayed);
            Assert.Equal(new[] { "MainHeaderView" }, app.Regions.TargetsIn("MainHeaderRegion"));
            Assert.Equal(new[] { "MainNavigationBarView" }, app.Regions.TargetsIn("NavigationBarRegion"));
            Assert.Equal(new[] { "DraberiaPremiumView" }, app.Regions.TargetsIn("MainWindowSecondaryModalRegion"));
            Assert.Empty(app.Regions.TargetsIn("MainWindowContentRegion"));
            Assert.Contains("Show OnboardingFlow", app.SentEvents);
        }

        [Fact]
        public void OnceOnboardingWasSeenTheDashboardShows()
        {
            using var app = new Harness();
            // A count of one is enough for the dashboard path, and it must be stored before
            // MainWindowOpened is published.
            app.Settings.AddOrUpdate<ApplicationSettings>(m => m.CountOnboardingSeen = 1);
            var window = app.Create<MainWindowViewModel>();

            app.Events.GetEvent<MainWindowOpened>().Publish();

            Assert.False(window.IsWelcomeScreenDisplayed);
            Assert.Equal(new[] { "DashboardView" }, app.Regions.TargetsIn("MainWindowContentRegion"));
            Assert.Empty(app.Regions.TargetsIn("MainWindowSecondaryModalRegion"));
            Assert.DoesNotContain("Show OnboardingFlow", app.SentEvents);
        }

        [Fact]
        public void ForcedKeyActivationMarksOnboardingSeenAndAsksForActivation()
        {
            using var app = new Harness(ForcedKeyActivation);
            var window = app.Create<MainWindowViewModel>();

            // Under forced activation the window stores the onboarding count as 1 itself and asks
            // for the premium view with isAffiliate set to true.
            app.Events.GetEvent<MainWindowOpened>().Publish();

            Assert.True(window.IsWelcomeScreenDisplayed);
            Assert.Equal(1, app.Settings.GetModel<ApplicationSettings>().CountOnboardingSeen);
            Assert.Equal(new[] { "MainHeaderView" }, app.Regions.TargetsIn("MainHeaderRegion"));
            Assert.Equal(new[] { "MainNavigationBarView" }, app.Regions.TargetsIn("NavigationBarRegion"));
            var premium = app.Regions.Requests.Single(r => r.Region == "MainWindowSecondaryModalRegion");
            Assert.Equal("DraberiaPremiumView", premium.Target);
            Assert.True(premium.Parameters.GetValue<bool>("isAffiliate"));
        }

        [Fact]
        public void AScanWithThreatsOpensTheThreatsPageAtStartAndWhenItFinishes()
        {
            using var app = new Harness();
            app.Settings.AddOrUpdate<ApplicationSettings>(m => m.CountOnboardingSeen = 1);
            var scans = app.Get<ScanService>();
            // A scan finished with 2 threats before the window exists is picked up on opening and
            // shows the scanner on its Threats page. Afterwards a scan with 0 threats asks for
            // nothing, and one with 3 threats asks for the scanner with no parameters, giving
            // exactly two requests.
            scans.FinishScan(2);
            app.Create<MainWindowViewModel>();

            app.Events.GetEvent<MainWindowOpened>().Publish();
            scans.FinishScan(0);
            scans.FinishScan(3);

            var scanner = app.Regions.Requests.Where(r => r.Region == "MainWindowPrimaryModalRegion").ToArray();
            Assert.Equal(new[] { "ScannerView", "ScannerView" }, scanner.Select(r => r.Target));
            Assert.Equal(ScannerEnums.ScannerPage.Threats, scanner[0].Parameters.GetValue<ScannerEnums.ScannerPage>("scannerPage"));
            Assert.Null(scanner[1].Parameters);
        }

        [Fact]
        public void ASecondaryModalAlreadyShownIsNotRequestedAgain()
        {
            using var app = new Harness();
            app.Create<MainWindowViewModel>();
            var secondary = app.Events.GetEvent<DisplaySecondaryModalEvent>();

            secondary.Publish(SecondaryModalType.WelcomeTutorial);
            // Once WelcomeTutorialView is active in the region, a second publish of the same type
            // is skipped, while a different type still navigates.
            app.Regions.Activate("MainWindowSecondaryModalRegion", "WelcomeTutorialView");
            secondary.Publish(SecondaryModalType.WelcomeTutorial);
            secondary.Publish(SecondaryModalType.ActivateSubscription);

            Assert.Equal(new[] { "WelcomeTutorialView", "ActivateSubscriptionView" }, app.Regions.TargetsIn("MainWindowSecondaryModalRegion"));
        }

        [Fact]
        public void ATitleOnlyModalClosesItsLayer()
        {
            using var app = new Harness();
            var window = app.Create<MainWindowViewModel>();
            app.Events.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.DraberiaPremium);

            // The "Secondary" argument picks which layer the title-only modal closes, and the
            // window's flag for that layer then reads false.
            app.Create<TitleOnlyModalViewModel>().CloseCommand.Execute("Secondary");

            Assert.False(window.IsSecondaryModalDisplayed);
        }

        [Fact]
        public void ClosingEachLayerClearsItsFlagAndTheLastOverTheDashboardIsReported()
        {
            using var app = new Harness();
            var window = app.Create<MainWindowViewModel>();
            app.Regions.Activate("MainWindowContentRegion", "DashboardView");
            app.Events.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.VPNConnectionRules_Bypass);
            app.Events.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.WelcomeTutorial);
            app.Events.GetEvent<DisplayTertiaryModalEvent>().Publish(TertiaryModalType.WelcomeToMb5);

            // The bypass variant of the connection rules modal opens its view on tab index 1.
            Assert.Equal(1, app.Regions.Requests.Single(r => r.Target == "VPNConnectionRulesView").Parameters.GetValue<int>("SelectedTabIndex"));
            app.Events.GetEvent<ClosePrimaryModalEvent>().Publish();
            app.Events.GetEvent<CloseSecondaryModalEvent>().Publish();
            app.Events.GetEvent<CloseSecondaryModalEvent>().Publish();
            // The tertiary layer is still open here, so there is no dashboard report yet even
            // though the primary and secondary layers are closed.
            Assert.DoesNotContain("Show Dashboard", app.SentEvents);
            app.Events.GetEvent<CloseTertiaryModalEvent>().Publish();
            // Across the later closes, including the repeated ones on layers already closed,
            // exactly one Show Dashboard is reported.
            app.Events.GetEvent<CloseTertiaryModalEvent>().Publish();
            app.Events.GetEvent<ClosePrimaryModalEvent>().Publish();

            Assert.False(window.IsPrimaryModalDisplayed || window.IsSecondaryModalDisplayed || window.IsTertiaryModalDisplayed);
            Assert.Equal(new[] { "Show Dashboard" }, app.SentEvents);
        }

        [Fact]
        public void IdentityIsShownWithItsPreferredPageAndTheBarToldInEveryCase()
        {
            using var app = new Harness();
            app.Create<MainWindowViewModel>();
            var closes = app.Count<ClosePrimaryModalEvent>();

            // Each request closes the primary modal and sends the navigation bar its page.
            // Identity goes to IdentityView with preferredPage Initial, and settings ends as the
            // last content target.
            app.Events.GetEvent<MainContentRegionNavigationRequested>().Publish(IMainContentRegionNavigationParams.Identity());
            app.Events.GetEvent<MainContentRegionNavigationRequested>().Publish(IMainContentRegionNavigationParams.Settings());

            var identity = app.Regions.Requests.Single(r => r.Region == "MainWindowContentRegion" && r.Target == "IdentityView");
            Assert.Equal(IdentityPage.Initial, identity.Parameters.GetValue<IdentityPage>("preferredPage"));
            Assert.Equal("SettingsView", app.Regions.TargetsIn("MainWindowContentRegion").Last());
            var bar = app.Regions.Requests.Where(r => r.Region == "NavigationBarRegion").Select(r => r.Parameters.GetValue<MainNavigationPage>("page"));
            Assert.Equal(new[] { MainNavigationPage.Identity, MainNavigationPage.Settings }, bar);
            Assert.Equal(2, closes());
        }

        [Fact]
        public void HiddenIdentityAndLockedSettingsNavigateNowhere()
        {
            using var app = new Harness("{ \"Identity\": [ \"HideIdentityModule\" ] }");
            // The identity module is hidden by customization and settings are locked, so neither
            // request reaches the content region. The bar still gets both pages, and the secondary
            // modal is closed twice.
            app.Get<TamperProtectionService>().SettingsLocked = true;
            app.Create<MainWindowViewModel>();
            var closes = app.Count<CloseSecondaryModalEvent>();

            app.Events.GetEvent<MainContentRegionNavigationRequested>().Publish(IMainContentRegionNavigationParams.Identity());
            app.Events.GetEvent<MainContentRegionNavigationRequested>().Publish(IMainContentRegionNavigationParams.Settings());

            Assert.Empty(app.Regions.TargetsIn("MainWindowContentRegion"));
            Assert.Equal(2, app.Regions.TargetsIn("NavigationBarRegion").Length);
            Assert.Equal(2, closes());
        }

        [Fact]
        public void LosingTheLicenceUnderForcedActivationReopensTheActivation()
        {
            using var app = new Harness(ForcedKeyActivation);
            app.License.SetLicense(_LicenseStateEnum.LicenseStateTrial, premium: true);
            app.Create<MainWindowViewModel>();
            var closes = app.Count<ClosePrimaryModalEvent>();
            var modals = app.Record<DisplaySecondaryModalEvent, ISecondaryModalEventPayload>();

            // Dropping from a premium trial to no license under forced activation closes the
            // primary modal once and reopens premium as an affiliate activation.
            app.License.SetLicense(_LicenseStateEnum.LicenseStateNone);

            Assert.Equal(1, closes());
            Assert.Equal(SecondaryModalType.DraberiaPremium, modals.Single().ModalType);
            Assert.True(modals.Single().NavigationParameters.GetValue<bool>("isAffiliate"));
        }

        [Fact]
        public void CheckForUpdatesShowsOnceAfterOnboardingAndNotDuringForcedActivation()
        {
            using var app = new Harness();
            var window = app.Create<MainWindowViewModel>();
            var check = app.Events.GetEvent<CheckForUpdatesEvent>();
            var options = new CheckForUpdatesOptions();

            // Before onboarding has been seen, the update check asks for no view.
            check.Publish(options);
            Assert.Empty(app.Regions.Requests);

            app.Settings.AddOrUpdate<ApplicationSettings>(m => m.CountOnboardingSeen = 1);
            check.Publish(options);
            // After the first request CheckForUpdatesView is active, so the third publish is
            // skipped and only one request exists. The same options instance is passed through
            // unchanged.
            app.Regions.Activate("MainWindowSecondaryModalRegion", "CheckForUpdatesView");
            check.Publish(options);

            var request = app.Regions.Requests.Single();
            Assert.Equal(("MainWindowSecondaryModalRegion", "CheckForUpdatesView"), (request.Region, request.Target));
            Assert.Same(options, request.Parameters.GetValue<CheckForUpdatesOptions>("options"));
            Assert.True(window.IsSecondaryModalDisplayed);

            // A separate Harness shows that forced activation suppresses the check even when
            // onboarding has already been seen.
            using var forced = new Harness(ForcedKeyActivation);
            forced.Settings.AddOrUpdate<ApplicationSettings>(m => m.CountOnboardingSeen = 1);
            forced.Create<MainWindowViewModel>();
            forced.Events.GetEvent<CheckForUpdatesEvent>().Publish(options);
            Assert.Empty(forced.Regions.Requests);
        }

        [Fact]
        public void ServiceNotRespondingShowsItsDialog()
        {
            using var app = new Harness();
            var window = app.Create<MainWindowViewModel>();

            app.Events.GetEvent<ServiceNotRespondingEvent>().Publish();

            Assert.True(window.IsSecondaryModalDisplayed);
            Assert.Equal(new[] { "ServiceNotRespondingDialogView" }, app.Regions.TargetsIn("MainWindowSecondaryModalRegion"));
        }

        [Fact]
        public void CloseWindowAndGameModeAskToCloseTheWindow()
        {
            using var app = new Harness();
            var window = app.Create<MainWindowViewModel>();
            var requests = app.Record<MainWindowCloseRequested, CloseReason>();

            window.CloseWindowCommand.Execute();
            // Starting game mode asks the window to close with its own reason, recorded after the
            // user click in that order.
            app.Get<RTPService>().StartGameMode();

            Assert.Equal(new[] { CloseReason.UserClicked, CloseReason.GameModeStarted }, requests);
        }

        [Fact]
        public void GetStartedHidesTheWelcomeScreen()
        {
            using var app = new Harness();
            var window = app.Create<MainWindowViewModel>();
            app.Events.GetEvent<MainWindowOpened>().Publish();

            window.GetStartedCommand.Execute("buttonGetStarted");

            // The flag is still set right after the command and clears later, so the test polls
            // for up to 5000 milliseconds instead of asserting at once.
            Assert.True(window.IsWelcomeScreenDisplayed);
            Assert.True(SpinWait.SpinUntil(() => !window.IsWelcomeScreenDisplayed, 5000));
        }
    }
}
