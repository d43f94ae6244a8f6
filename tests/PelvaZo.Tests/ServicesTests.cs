/*
 * Tests the services directly without the Harness: the identity navigator's page-to-view mapping,
 * its open and closed state and its UI-thread dispatch, the identity cache, cart link building,
 * trial and subscription expiry rules, customizations read from a JSON file, and settings kept in
 * a folder. Tests that need a license share the _license field and set its state first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Draberia.Protection.Interop;
using Microsoft.Extensions.Logging.Abstractions;
using PelvaZo.Core.Enums;
using PelvaZo.Enums;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Dto;
using PelvaZo.Services.Dto.Identity;
using PelvaZo.Services.Enums;
using PelvaZo.Stubs;
using Prism.Regions;
using Xunit;

namespace PelvaZo.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets a fresh
        /// LicenseService, and each test sets the license state it relies on.
        /// </summary>
        private readonly LicenseService _license = new(NullLoggerFactory.Instance);

        /// <summary>
        /// Initial, Main and Landing all share the details view, while every other page has its own
        /// view. Every page goes to IdentityRegion with the caller's parameters passed through.
        /// </summary>
        [Theory]
        [InlineData(IdentityPage.Initial, "IdentityDetailsView")]
        [InlineData(IdentityPage.Main, "IdentityDetailsView")]
        [InlineData(IdentityPage.Landing, "IdentityDetailsView")]
        [InlineData(IdentityPage.Email, "IdentityEmailEntryView")]
        [InlineData(IdentityPage.SetupAccountPin, "IdentityScanInProgressView")]
        [InlineData(IdentityPage.Results, "IdentityScanResultsView")]
        [InlineData(IdentityPage.Error, "IdentityScanErrorView")]
        public void NavigatorShowsEachPageInTheIdentityRegion(IdentityPage page, string view)
        {
            var regions = new RecordingRegionManager();
            var navigator = new IdentityNavigator(regions);
            // The navigator must be told that identity is open; otherwise it only remembers the
            // page, as the next test shows.
            navigator.IdentityOpened();
            var parameters = new NavigationParameters();

            navigator.NavigateIdentityPage(page, parameters);

            Assert.Equal((RegionNames.IdentityRegion, view, parameters), regions.Requests.Single());
        }

        [Fact]
        public void NavigatorRemembersThePageAndShowsNothingWhileClosed()
        {
            var regions = new RecordingRegionManager();
            var navigator = new IdentityNavigator(regions);
            navigator.IdentityOpened();
            // With no page given, the first handle call shows the details view.
            navigator.HandleIdentityNavigation();
            navigator.IdentityClosed();

            navigator.NavigateIdentityPage(IdentityPage.Email);
            // While closed, both calls only update the remembered page, so the later Results wins
            // and only the earlier request exists.
            navigator.HandleIdentityNavigation(IdentityPage.Results);
            Assert.Single(regions.Requests);

            navigator.IdentityOpened();
            // On reopen, handling with no page shows the remembered Results page.
            navigator.HandleIdentityNavigation();

            Assert.Equal(new[] { "IdentityDetailsView", "IdentityScanResultsView" }, regions.TargetsIn(RegionNames.IdentityRegion));
        }

        [Fact]
        public async Task NavigatorSendsCallsFromOtherThreadsToTheUiContext()
        {
            var regions = new RecordingRegionManager();
            IdentityNavigator navigator;
            // The navigator is created while the inline context is installed, so it captures that
            // context. A call from a pool thread is then sent through it exactly once.
            using (var ui = InlineSynchronizationContext.Install())
            {
                navigator = new IdentityNavigator(regions);
                navigator.IdentityOpened();

                await Task.Run(() => navigator.NavigateIdentityPage(IdentityPage.Results));

                Assert.Equal(1, ui.Sends);
            }

            Assert.Equal("IdentityScanResultsView", regions.Requests.Single().Target);
        }

        [Fact]
        public void CacheMapsTheServerResultsAndResets()
        {
            var cache = new IdentityCacheService();
            Assert.Equal(string.Empty, cache.Email);
            cache.Email = "a@example.com";

            cache.UpdateScanResults(new IdentityScanResultsDto
            {
                Email = "a@example.com",
                DataBreaches = new() { new DataBreachDto("Shop", "2021-07-02", new() { "Passwords" }) },
                Passwords = new() { new PasswordDto("Shop", "secret") },
                Ssns = new() { new PersonalInformationDto("SSN", "000-12-3456") },
                PersonalInformation = new() { new PersonalInformationDto("Phone", "555") },
                Accounts = null
            });

            var results = cache.IdentityScanResults;
            Assert.Equal("a@example.com", results.Email);
            Assert.Equal("Shop", results.DataBreaches.Single().Name);
            Assert.Equal("Passwords", results.DataBreaches.Single().ExposedData.Single());
            Assert.Equal("secret", results.Passwords.Single().Password);
            Assert.Equal("000-12-3456", results.Ssns.Single().Value);
            Assert.Equal("Phone", results.PersonalInformationItems.Single().Label);
            // A null accounts list stays null instead of becoming empty.
            Assert.Null(results.Accounts);

            cache.ResetCache();
            Assert.Equal(string.Empty, cache.Email);
            Assert.Null(cache.IdentityScanResults);
            // Setting null reads back as an empty string, the same as the default and the state
            // after reset.
            cache.Email = null;
            Assert.Equal(string.Empty, cache.Email);
        }

        [Fact]
        public void CartLinksCarryTheSourceMachineIdReasonAndExtraParameters()
        {
            var cart = new CartUrlService(new EnvironmentService(), _license);
            // The query keeps source, machineId and varID in that order. Extra parameters are
            // appended after them with their values escaped, so a space becomes %20.
            var query = $"source=mbwin&machineId={_license.MachineId}&varID=mb5-header-buynow";

            Assert.Equal($"https://links.vendor.example/link/cart?{query}", cart.BuildBuyAppUrl("mb5-header-buynow"));
            Assert.Equal($"https://links.vendor.example/link/cart?{query}&promo=spring%20sale",
                cart.BuildBuyAppUrl("mb5-header-buynow", new System.Collections.Generic.Dictionary<string, string> { { "promo", "spring sale" } }));
            // The identity link uses its own path but the same query layout.
            Assert.Equal($"https://links.vendor.example/link/cart/identity?source=mbwin&machineId={_license.MachineId}&varID=mb5-identity-upgrade",
                cart.BuildBuyIdentityUrl("mb5-identity-upgrade"));
        }

        /// <summary>
        /// Any started day counts as a whole day. 119.9 hours is about 4.996 days, giving 5; 2
        /// hours gives 1; -1 hour gives 0; -49 hours is about -2.04 days, giving -2; with no expiry
        /// date the count is 0.
        /// </summary>
        [Theory]
        [InlineData(4 * 24 + 23.9, 5)]
        [InlineData(2.0, 1)]
        [InlineData(-1.0, 0)]
        [InlineData(-49.0, -2)]
        [InlineData(null, 0)]
        public void TrialDaysCountEveryStartedDay(double? hoursLeft, int days)
        {
            _license.SetLicense(_LicenseStateEnum.LicenseStateTrial, premium: true, trialExpirationDate: hoursLeft == null ? null : DateTime.Now.AddHours(hoursLeft.Value));

            Assert.Equal(days, new TrialService(_license).GetTrialExpirationDays());
        }

        /// <summary>
        /// In the trial state the modal shows with 70 hours left but not with 100. In the Expired
        /// state it shows only when a trial date is set, and TrialExpired and None do not show it
        /// in these cases.
        /// </summary>
        [Theory]
        [InlineData(_LicenseStateEnum.LicenseStateTrial, 70.0, true)]
        [InlineData(_LicenseStateEnum.LicenseStateTrial, 100.0, false)]
        [InlineData(_LicenseStateEnum.LicenseStateExpired, -5.0, true)]
        [InlineData(_LicenseStateEnum.LicenseStateExpired, null, false)]
        [InlineData(_LicenseStateEnum.LicenseStateTrialExpired, -5.0, false)]
        [InlineData(_LicenseStateEnum.LicenseStateNone, null, false)]
        public void TrialExpirationModalRule(_LicenseStateEnum state, double? hoursLeft, bool show)
        {
            _license.SetLicense(state, trialExpirationDate: hoursLeft == null ? null : DateTime.Now.AddHours(hoursLeft.Value));

            Assert.Equal(show, new TrialService(_license).ShowTrialExpirationModal());
        }

        /// <summary>
        /// Expiring and Expired show the modal when no trial date is set, while Expired with a past
        /// trial date does not. Dead and None do not show it in these cases.
        /// </summary>
        [Theory]
        [InlineData(_LicenseStateEnum.LicenseStateExpiring, false, true)]
        [InlineData(_LicenseStateEnum.LicenseStateExpired, false, true)]
        [InlineData(_LicenseStateEnum.LicenseStateExpired, true, false)]
        [InlineData(_LicenseStateEnum.LicenseStateDead, false, false)]
        [InlineData(_LicenseStateEnum.LicenseStateNone, false, false)]
        public void SubscriptionExpirationModalRule(_LicenseStateEnum state, bool afterTrial, bool show)
        {
            _license.SetLicense(state, trialExpirationDate: afterTrial ? DateTime.Now.AddDays(-1) : null);

            Assert.Equal(show, new SubscriptionService(_license).ShowSubscriptionExpirationModal());
        }

        [Fact]
        public void CustomizationsComeFromTheFile()
        {
            var file = Path.GetTempFileName();
            // The JSON maps a module name to a list of customization names. A module absent from
            // the file and a missing file both give an empty list.
            File.WriteAllText(file, "{ \"Dashboard\": [ \"WhatsNewTab\", \"Stig\" ] }");

            var customizations = new CustomizationService(file);

            Assert.Equal(new[] { CustomizationType.WhatsNewTab, CustomizationType.Stig }, customizations.GetCustomizations(CustomizableModule.Dashboard));
            Assert.Empty(customizations.GetCustomizations(CustomizableModule.Identity));
            Assert.Empty(new CustomizationService(file + ".missing").GetCustomizations(CustomizableModule.Dashboard));
        }

        [Fact]
        public void SettingsAreKeptAndChangesAnnounced()
        {
            // A new folder for each run keeps previously saved settings from affecting the
            // defaults checked first.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var settings = new MBSettings(folder);
            SettingId? changed = null;
            settings.SettingsChanged += (_, id) => changed = id;

            Assert.False(settings.GetModel<ApplicationSettings>().IdentitySeen);
            settings.AddOrUpdate<ApplicationSettings>(m => m.IdentitySeen = true);
            // Both updates land on the same model, and the last SettingsChanged carries its id.
            // New instances on the same folder read both values back, while a model never saved
            // still has its default.
            settings.AddOrUpdate<ApplicationSettings>(m => m.CountOnboardingSeen = 1);

            Assert.Equal(SettingId.ApplicationSettings, changed);
            var reloaded = new MBSettings(folder).GetModel<ApplicationSettings>();
            Assert.True(reloaded.IdentitySeen);
            Assert.Equal(1, reloaded.CountOnboardingSeen);
            Assert.False(new MBSettings(folder).GetModel<SecurityAdvisorSettings>().TrustedAdvisorTrialEndedConfirmed);
        }
    }
}
