/*
 * Tests the identity area from end to end: entering an email, checking the mailed code, running
 * the scan, and showing results by category, errors and detail pages. Each test builds a fresh
 * Harness and creates view models with Create, then calls OnNavigatedTo itself with the parameters
 * that an earlier step put into a modal payload or region request. This passes data along the same
 * path as in the running program. The mailed code is read back from a mailbox folder that
 * IdentityApi writes. Background scans are awaited by polling the recorded region requests, and
 * shared state is checked through the identity cache service and the analytics events.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Draberia.Protection.Interop;
using PelvaZo.Core.Enums;
using PelvaZo.Events;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Dto.Identity;
using PelvaZo.Stubs;
using PelvaZo.ViewModels;
using PelvaZo.ViewModels.Dialogs;
using Prism.Regions;
using Prism.Services.Dialogs;
using Xunit;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Tests
{
    public class IdentityTests
    {
        private static readonly NavigationContext NoParameters = new(null);

        [Fact]
        public void TheWholeScanFromTheAddressToTheCategories()
        {
            using var app = new Harness();
            // Opening the identity area with the Email preferred page comes first, so the later
            // pages start from the email-entry step.
            app.Create<IdentityViewModel>().OnNavigatedTo(new NavigationContext(new NavigationParameters { { "preferredPage", IdentityPage.Email } }));
            var entry = app.Create<IdentityEmailEntryViewModel>();
            entry.OnNavigatedTo(NoParameters);
            // Recording starts after setup, so the single modal checked below comes from Scan now.
            var modals = app.Record<DisplaySecondaryModalEvent, ISecondaryModalEventPayload>();

            entry.Email = "sam.lee@example";
            // The indexer returns the validation error for a property name; an address without a
            // top-level domain is rejected and Scan now is disabled.
            Assert.Equal(TranslationService.GetValue("InvalidEmail"), entry[nameof(entry.Email)]);
            Assert.False(entry.ScanNowCommand.CanExecute(null));
            entry.Email = "";
            // An empty address is not treated as an error, so the field can be cleared without a
            // warning.
            Assert.Null(entry[nameof(entry.Email)]);
            entry.Email = " sam.lee@example.org ";
            entry.ScanNowCommand.Execute("buttonScanNow");

            var modal = modals.Single();
            Assert.Equal(SecondaryModalType.IdentityVerifyEmail, modal.ModalType);
            Assert.Equal("sam.lee@example.org", modal.NavigationParameters.GetValue<string>("email"));
            // The nonce is passed to the verification page, which is created from the modal's own
            // parameters.
            Assert.NotNull(modal.NavigationParameters.GetValue<string>("nonce"));

            var verify = app.Create<IdentityEmailVerificationViewModel>();
            verify.OnNavigatedTo(new NavigationContext(modal.NavigationParameters));
            var code = MailedCode("sam.lee@example.org");
            // Picks a six-digit value that cannot equal the mailed code, so the first attempt is
            // sure to fail.
            verify.VerificationCode = code == "000000" ? "111111" : "000000";
            verify.VerifyCommand.Execute("buttonVerify");
            Assert.Equal(TranslationService.GetValue("InvalidDFPVerificationCode"), verify.ErrorMessage);
            verify.VerificationCode = code;
            verify.VerifyCommand.Execute("buttonVerify");

            // A correct code navigates the region to the scan-in-progress page and carries the
            // token in its parameters.
            var scan = app.Regions.Requests.Last();
            Assert.Equal("IdentityScanInProgressView", scan.Target);
            var progress = app.Create<IdentityScanInProgressViewModel>();
            progress.OnNavigatedTo(new NavigationContext(scan.Parameters));
            // The scan finishes off the test thread; the test waits until the results view has
            // been requested.
            Assert.True(SpinWait.SpinUntil(() => app.Regions.Requests.Last().Target == "IdentityScanResultsView", 5000));
            // Leaving the progress page before checking the cache matches what navigation would do
            // next.
            progress.OnNavigatedFrom(NoParameters);
            Assert.Equal("sam.lee@example.org", app.Get<IIdentityCacheService>().IdentityScanResults.Email);

            var info = app.Create<IdentityScanResultsInfoViewModel>();
            info.OnNavigatedTo(NoParameters);
            // The counts per category come from the scan; the test expects one hit in the first
            // and fourth categories and none elsewhere.
            Assert.Equal(new[] { 1, 0, 0, 1, 0 }, info.Categories.Select(c => c.Count));
            // With breaches found, the info page opens on the data-breaches view by itself.
            Assert.Equal("IdentityDataBreachesView", app.Regions.Requests.Last().Target);
            // Category 1 has no hits, so choosing it leads to the not-found page instead of a
            // results list.
            info.MenuCommand.Execute(info.Categories[1]);
            var notFound = app.Regions.Requests.Last();
            var page = app.Create<IdentityCategoryResultsNotFoundViewModel>();
            page.OnNavigatedTo(new NavigationContext(notFound.Parameters));

            Assert.Equal("IdentityCategoryResultsNotFoundView", notFound.Target);
            // Selection moves: the chosen category is marked and the first one is no longer
            // selected.
            Assert.True(info.Categories[1].IsSelected && !info.Categories[0].IsSelected);
            Assert.Equal(new[] { "NoSsnFound", "SsnDescription", "NoSsnFoundDescription" }.Select(TranslationService.GetValue), new[] { page.Header, page.Description, page.Details });
        }

        [Fact]
        public void ResendGivesANewCodeThatVerifiesAndCloseClosesTheModal()
        {
            using var app = new Harness();
            app.Get<IIdentityNavigator>().IdentityOpened();
            var closes = app.Count<CloseSecondaryModalEvent>();
            var verify = app.Create<IdentityEmailVerificationViewModel>();
            // The nonce "unknown" was never issued, so only the resent code can verify.
            verify.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "email", "jordan.diaz@example.net" }, { "nonce", "unknown" } }));

            verify.ResendCodeCommand.Execute("buttonResendCode");
            // Resending sets CodeResent, and the mailbox file now holds the new code that
            // MailedCode reads.
            Assert.True(verify.CodeResent);
            verify.VerificationCode = MailedCode("jordan.diaz@example.net");
            verify.VerifyCommand.Execute("buttonVerify");
            // A successful check closes the modal once; Close then closes it a second time.
            Assert.Equal(1, closes());
            verify.CloseCommand.Execute("buttonClose");
            verify.OnNavigatedFrom(NoParameters);

            // Verification requested exactly one region navigation, to the scan-in-progress page,
            // and Close added none.
            Assert.Equal("IdentityScanInProgressView", app.Regions.Requests.Single().Target);
            Assert.Equal(2, closes());
            // Right after a resend CanResendCode is false; the test waits up to five seconds for
            // it to become true again.
            Assert.True(SpinWait.SpinUntil(() => verify.CanResendCode, 5000));
        }

        [Fact]
        public void AScanWithABadTokenEndsOnTheErrorPageAndStartOverKeepsTheAddress()
        {
            using var app = new Harness();
            app.Get<IIdentityNavigator>().IdentityOpened();
            // The cached address is what Start over must bring back to the entry page.
            app.Get<IIdentityCacheService>().Email = "sam.lee@example.org";
            var progress = app.Create<IdentityScanInProgressViewModel>();

            // A bad access token makes the scan fail as unauthorized rather than return results.
            progress.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "accessToken", "bad" } }));
            // The failure navigates once, to the error page, off the test thread.
            Assert.True(SpinWait.SpinUntil(() => app.Regions.Requests.Count == 1, 5000));
            progress.OnNavigatedFrom(NoParameters);
            var error = app.Regions.Requests.Single();
            app.Create<IdentityScanErrorViewModel>().OnNavigatedTo(new NavigationContext(error.Parameters));
            // The failed scan sends one Fail DFPScan event whose reason is checked below.
            var fail = app.Get<AmplitudeService>().Events.Single(e => e.EventName == "Fail DFPScan");
            // A second error view model is used for Start over; it works from the shared cache,
            // not from the first instance.
            app.Create<IdentityScanErrorViewModel>().StartOverCommand.Execute("buttonStartOver");
            var entry = app.Create<IdentityEmailEntryViewModel>();
            entry.OnNavigatedTo(NoParameters);

            Assert.Equal("IdentityScanErrorView", error.Target);
            Assert.Equal("Unauthorized", fail.Properties.Reason);
            Assert.Equal("IdentityEmailEntryView", app.Regions.Requests.Last().Target);
            // The entry page fills its field from the cache, so the user need not type the address
            // again.
            Assert.Equal("sam.lee@example.org", entry.Email);
        }

        [Fact]
        public void TheDetailsPageStartsTheScanOrOpensTheCartOrTheAccount()
        {
            using var app = new Harness();
            app.Get<IIdentityNavigator>().IdentityOpened();
            var details = app.Create<IdentityDetailsViewModel>();

            details.GetStartedCommand.Execute("buttonGetStarted");
            details.BuyNowCommand.Execute("buttonBuyNow");
            details.GoToMyAccountCommand.Execute("buttonMyAccount");

            // Get started starts email verification; Buy now and My Account open URLs and request
            // no region navigation.
            Assert.Equal("IdentityEmailEntryView", app.Regions.Requests.Single().Target);
            Assert.Contains("varID=mb5-identity-buynow", app.Os.OpenedUrls[0].OriginalString);
            Assert.Equal(new EnvironmentService().MyAccountURL, app.Os.OpenedUrls[1].OriginalString);
            Assert.Equal(new[] { "Start DFPVerification", "Launch Cart", "Launch MyAccount" }, app.SentEvents);
            // The Launch Cart event, second in order, carries the same URL that was opened.
            Assert.Equal(app.Os.OpenedUrls[0].OriginalString, app.Get<AmplitudeService>().Events[1].Properties.Url);
        }

        /// <summary>
        /// Breaches and accounts are added, with null accounts counted as zero. Without identity
        /// features any exposure gives YourDataIsExposed. With them, zero gives
        /// YourDataIsNotExposed and more than zero gives YourDataExposureHistory.
        /// </summary>
        [Theory]
        [InlineData(1, 0, false, "YourDataIsExposed")]
        [InlineData(0, 1, false, "YourDataIsExposed")]
        [InlineData(0, 0, true, "YourDataIsNotExposed")]
        [InlineData(2, 1, true, "YourDataExposureHistory")]
        [InlineData(2, null, false, "YourDataIsExposed")]
        public void TheFootprintResultCountsBreachesAndAccounts(int breaches, int? accounts, bool identityFeatures, string key)
        {
            using var app = new Harness();
            // Only the identity flag changes between rows; the license state itself stays None.
            app.License.SetLicense(_LicenseStateEnum.LicenseStateNone, identity: identityFeatures);
            // Enumerable.Repeat repeats one DTO instance; only the list lengths matter to the
            // result page.
            app.Get<IIdentityCacheService>().UpdateScanResults(new IdentityScanResultsDto
            {
                DataBreaches = Enumerable.Repeat(new DataBreachDto("Shop", "2021-07-02", new()), breaches).ToList(),
                Accounts = accounts == null ? null : Enumerable.Repeat(new AccountDto("shop.example", "sam"), accounts.Value).ToList()
            });
            var results = app.Create<IdentityScanResultsViewModel>();

            Assert.Equal(TranslationService.GetValue(key), results.FootprintResult);
            // BreachesFound is true exactly when breaches plus accounts is above zero, for example
            // 2 + 0 for the null-accounts row.
            Assert.Equal(breaches + (accounts ?? 0) > 0, results.BreachesFound);
        }

        [Fact]
        public void TheResultsPageActsAndExitsOnlyOnOk()
        {
            using var app = new Harness();
            app.Get<IIdentityNavigator>().IdentityOpened();
            var cache = app.Get<IIdentityCacheService>();
            cache.Email = "sam.lee@example.org";
            cache.UpdateScanResults(new IdentityScanResultsDto { Email = "sam.lee@example.org" });
            var results = app.Create<IdentityScanResultsViewModel>();

            results.TakeActionCommand.Execute("buttonTakeAction");
            // Done asks through a SimpleDialog; the recording double answers with the result set
            // here.
            app.Dialogs.Answer = ButtonResult.Cancel;
            results.DoneCommand.Execute("buttonDone");
            Assert.NotNull(cache.IdentityScanResults);
            // Cancel keeps the results and requests no navigation.
            Assert.Empty(app.Regions.Requests);
            app.Dialogs.Answer = ButtonResult.OK;
            results.DoneCommand.Execute("buttonDone");
            // OK clears the cached results and returns to the details page.
            Assert.Null(cache.IdentityScanResults);

            cache.UpdateScanResults(new IdentityScanResultsDto());
            // Start another scan clears the results and the cached email without asking, which is
            // why only two SimpleDialogs were shown.
            results.StartAnotherScanCommand.Execute("buttonStartAnotherScan");

            Assert.Null(cache.IdentityScanResults);
            Assert.Equal(string.Empty, cache.Email);
            Assert.Equal(new[] { "SimpleDialog", "SimpleDialog" }, app.Dialogs.Dialogs.Select(d => d.Name));
            Assert.Equal(new[] { "IdentityDetailsView", "IdentityDetailsView" }, app.Regions.TargetsIn(RegionNames.IdentityRegion));
            // Take action opens one URL built from a fixed link, the machine id and a variant id.
            Assert.Matches($"^https://links.vendor.example/link/dfp-takeaction\\?source=mbwin&machineId={app.License.MachineId}&varID=mb5-identity-takeaction$", app.Os.OpenedUrls.Single().OriginalString);
        }

        [Fact]
        public void EnteringTheIdentityAreaShowsThePreferredPageAndLeavingClearsIt()
        {
            using var app = new Harness();
            var identity = app.Create<IdentityViewModel>();

            identity.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "preferredPage", IdentityPage.Results } }));
            // Marks the results view active, so leaving the area has an active view to deactivate.
            app.Regions.Activate(RegionNames.IdentityRegion, "IdentityScanResultsView");
            identity.OnNavigatedFrom(NoParameters);
            // After leaving, a page request must not reach the region, so only the first target is
            // recorded.
            app.Get<IIdentityNavigator>().NavigateIdentityPage(IdentityPage.Email);

            Assert.Equal(new[] { "IdentityScanResultsView" }, app.Regions.TargetsIn(RegionNames.IdentityRegion));
            Assert.Empty(app.Regions[RegionNames.IdentityRegion].ActiveViews);
            Assert.Equal(new[] { "Show Identity", "Close Identity" }, app.SentEvents);
            // The Show Identity event reports the default license state as the identity status.
            Assert.Equal("LicenseStateNone", app.Get<AmplitudeService>().Events[0].Properties.IdtpStatus);
        }

        [Fact]
        public void SensitiveValuesStartHiddenOnEachVisit()
        {
            using var app = new Harness();
            var passwords = app.Create<IdentityPasswordsViewModel>();
            var personal = app.Create<IdentityPersonalInformationViewModel>();

            // Both pages start hidden; the commands reveal the values before the visit.
            passwords.ShowSensitiveInfoCommand.Execute();
            personal.ShowSensitiveInfoCommand.Execute();
            Assert.True(passwords.ShowInfo && personal.ShowInfo);
            passwords.OnNavigatedTo(NoParameters);
            personal.OnNavigatedTo(NoParameters);
            // Each OnNavigatedTo hides the values again, even if they were shown before.
            Assert.False(passwords.ShowInfo || personal.ShowInfo);
            personal.ShowSensitiveInfoCommand.Execute();
            personal.HideSensitiveInfoCommand.Execute();
            Assert.False(personal.ShowInfo);
        }

        [Fact]
        public void TheSimpleDialogShowsItsButtonsAndClosesWithTheirResults()
        {
            using var app = new Harness();
            // The main window model is created first so it can see the dialog open and close.
            var window = app.Create<MainWindowViewModel>();
            var dialog = app.Create<SimpleDialogViewModel>();
            IDialogResult closedWith = null;
            dialog.RequestClose += r => closedWith = r;

            dialog.OnDialogOpened(new DialogParameters { { "title", "Exit?" }, { "buttonResultPrimary", ButtonResult.OK }, { "buttonResultSecondary", ButtonResult.Cancel } });
            Assert.True(window.IsDialogDisplayed && dialog.ShowSecondaryButton);
            // Both buttons raise RequestClose with their configured result, and the last one wins.
            dialog.SecondaryCommand.Execute("buttonSecondary");
            Assert.Equal(ButtonResult.Cancel, closedWith.Result);
            dialog.PrimaryCommand.Execute("buttonPrimary");
            Assert.Equal(ButtonResult.OK, closedWith.Result);
            dialog.OnDialogClosed();
            Assert.False(window.IsDialogDisplayed);

            // With the title key given twice the first value is used, and showSecondaryButton
            // false hides the second button.
            dialog.OnDialogOpened(new DialogParameters { { "title", "Error" }, { "title", "Second" }, { "showSecondaryButton", false } });
            Assert.Equal("Error", dialog.Title);
            Assert.False(dialog.ShowSecondaryButton);
        }

        /// <summary>
        /// The mailbox holds one file per address; the first run of six digits in it is taken as
        /// the code.
        /// </summary>
        private static string MailedCode(string email) =>
            Regex.Match(File.ReadAllText(Path.Combine(IdentityApi.MailboxFolder, email)), @"\d{6}").Value;
    }
}
