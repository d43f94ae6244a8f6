/*
 * Tests the trial, upsell, upgrade and support-tool dialogs by building each view model in a fresh
 * Harness, running its commands and checking what the recording doubles saw. Each test sets the
 * license, customizations or environment first. It starts counting or recording events before it
 * acts, then asserts on opened URLs, launched files, shown dialogs, analytics event names and
 * settings. Work that ends off the test thread is awaited by polling with SpinWait for up to five
 * seconds. The support-tool test runs a local HTTP server whose paths give a full body, a 404 and
 * a cut-off body.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Draberia.Protection.Interop;
using Microsoft.Extensions.DependencyInjection;
using PelvaZo.Events;
using PelvaZo.Services;
using PelvaZo.Services.Dto;
using PelvaZo.Services.Interfaces;
using PelvaZo.ViewModels;
using Prism.Regions;
using Xunit;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Tests
{
    public class DialogsTests
    {
        /// <summary>
        /// Each row pairs a license state and an expiration offset in hours with the exact title
        /// expected; a null offset means the license has no trial expiration date at all.
        /// </summary>
        [Theory]
        [InlineData(_LicenseStateEnum.LicenseStateExpired, -30.0, "Your Premium trial has expired")]
        [InlineData(_LicenseStateEnum.LicenseStateTrial, 60.0, "Your trial expires in 3 days")]
        [InlineData(_LicenseStateEnum.LicenseStateTrial, 5.0, "Your trial expires today")]
        [InlineData(_LicenseStateEnum.LicenseStateTrial, -5.0, "Your device is no longer protected")]
        [InlineData(_LicenseStateEnum.LicenseStateTrial, null, "Your Draberia trial is about to end")]
        public void TheTrialExpirationTitleFollowsTheTrial(_LicenseStateEnum state, double? hoursLeft, string title)
        {
            using var app = new Harness();
            // The expiration is set relative to the current clock, so each row tests a distance
            // from now rather than a fixed date.
            app.License.SetLicense(state, trialExpirationDate: hoursLeft == null ? null : DateTime.Now.AddHours(hoursLeft.Value));

            Assert.Equal(title, app.Create<TrialExpirationViewModel>().Title);
        }

        [Theory]
        [InlineData(false, "varID=mb5-dialog-expired-trial")]
        [InlineData(true, "varID=mb5-teams-dialog-expired-trial")]
        public void UpgradingAnExpiredTrialEndsItAndOpensTheCart(bool teams, string reason)
        {
            using var app = new Harness();
            app.License.SetLicense(_LicenseStateEnum.LicenseStateExpired, trialExpirationDate: DateTime.Now.AddDays(-1));
            var dialog = app.Create<TrialExpirationViewModel>();
            // OnNavigatedTo, which reads the TeamsDialog customization into this field, also builds the
            // benefits from WPF resources, so the test sets the field itself.
            typeof(TrialExpirationViewModel).GetField("_isTeamsProduct", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, teams);
            // The counter subscribes before the command runs, so only closes caused by the upgrade
            // are counted.
            var closes = app.Count<CloseSecondaryModalEvent>();

            // The string argument is the button name that the command passes on as the event
            // source.
            dialog.UpgradeCommand.Execute("buttonUpgrade");

            // Ending the trial finishes after Execute returns, so the test polls the premium state
            // for up to five seconds instead of asserting at once.
            Assert.True(SpinWait.SpinUntil(() => app.License.LicenseStatePremium == _LicenseStateEnum.LicenseStateNone, 5000));
            // Order matters: the confirmation event must be sent before the cart is launched.
            Assert.Equal(new[] { "Confirm TrialExpired", "Launch Cart" }, app.SentEvents);
            // Single also proves that exactly one URL was opened; the variant id in it depends on
            // the teams flag set by reflection above.
            Assert.Contains(reason, app.Os.OpenedUrls.Single().OriginalString);
            Assert.Equal(1, closes());
        }

        [Fact]
        public void ContinuingFreeEndsTheTrialAndCloses()
        {
            using var app = new Harness();
            // The license starts as a premium trial with two days left, so the later checks show
            // that continuing free removes premium features, not that they were never there.
            app.License.SetLicense(_LicenseStateEnum.LicenseStateTrial, premium: true, trialExpirationDate: DateTime.Now.AddDays(2));
            var closes = app.Count<CloseSecondaryModalEvent>();

            app.Create<TrialExpirationViewModel>().ContinueFreeCommand.Execute("buttonContinueFree");

            Assert.True(SpinWait.SpinUntil(() => app.License.LicenseStatePremium == _LicenseStateEnum.LicenseStateNone, 5000));
            Assert.False(app.License.HasPremiumFeatures);
            Assert.Equal(1, closes());
            // Unlike upgrading, continuing free must open no browser page.
            Assert.Empty(app.Os.OpenedUrls);
        }

        [Fact]
        public void TheAdvisorTrialEndedNoticeIsConfirmedOnlyByMaybeLater()
        {
            using var app = new Harness();
            var closes = app.Count<CloseSecondaryModalEvent>();
            var dialog = app.Create<TrustedAdvisorTrialEndedViewModel>();
            // The commands read state set up on navigation, so the dialog is navigated to before
            // any command runs.
            dialog.OnNavigatedTo(new NavigationContext(null));

            dialog.CloseCommand.Execute("buttonClose");
            // Close must leave the trial-ended notice unconfirmed, so the notice can still come
            // back.
            Assert.False(app.Settings.GetModel<SecurityAdvisorSettings>().TrustedAdvisorTrialEndedConfirmed);
            dialog.SeePlansCommand.Execute("buttonSeePlans");
            // After Close and See plans together, exactly one close has been published.
            Assert.Equal(1, closes());
            Assert.Contains("varID=mb5-dialog-TA-trial-ended", app.Os.OpenedUrls.Single().OriginalString);
            dialog.MaybeLaterCommand.Execute("buttonMaybeLater");

            // Only Maybe later stores the confirmation, and it closes the dialog a second time.
            Assert.True(app.Settings.GetModel<SecurityAdvisorSettings>().TrustedAdvisorTrialEndedConfirmed);
            Assert.Equal(2, closes());
            Assert.Equal(6, dialog.PremiumFeatures.Count);
        }

        /// <summary>
        /// A customizations document that lists LegacyUpsell under UpgradeToPremium selects the
        /// Teams texts; an empty document with a premium feature gives the Premium texts, and one
        /// without gives the Premium Plus texts.
        /// </summary>
        [Theory]
        [InlineData("{ \"UpgradeToPremium\": [ \"LegacyUpsell\" ] }", true, "UpsellTeamsTitle", "UpsellBuyTeamsDescription", "UpsellTeamsTrialAvailableDescription")]
        [InlineData("{}", true, "UpsellPremiumTitle", "UpsellBuyPremiumDescription", "UpsellPremiumDescription")]
        [InlineData("{}", false, "UpsellPremiumPlusTitle", "UpsellBuyPremiumDescription", "UpsellPremiumPlusDescription")]
        public void TheUpsellTextsFollowTheProductAndFeature(string customizations, bool premiumFeature, string title, string buy, string premium)
        {
            using var app = new Harness(customizations);
            var dialog = app.Create<UpgradeToPremiumViewModel>();

            // isPremiumFeature travels as a navigation parameter, so the texts are only chosen in
            // OnNavigatedTo.
            dialog.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "isPremiumFeature", premiumFeature } }));

            // Keys are turned into translated strings, so the test compares the displayed text
            // rather than resource keys.
            Assert.Equal(new[] { title, buy, premium }.Select(TranslationService.GetValue), new[] { dialog.UpsellTitle, dialog.UpsellBuyDescription, dialog.UpsellPremiumDescription });
        }

        [Fact]
        public void UpgradeToPremiumBuysOrHandsOverToTheTrial()
        {
            using var app = new Harness();
            var closes = app.Count<CloseSecondaryModalEvent>();
            var modals = app.Record<DisplaySecondaryModalEvent, ISecondaryModalEventPayload>();
            var dialog = app.Create<UpgradeToPremiumViewModel>();
            // The incoming navigationSource becomes the first part of every later event source and
            // modal parameter.
            dialog.OnNavigatedTo(new NavigationContext(new NavigationParameters { { "navigationSource", "dashboard" } }));

            dialog.TryPremiumCommand.Execute("buttonTryPremium");
            dialog.BuyCommand.Execute("buttonBuy");

            // Try Premium hands over to a trial-request loader modal and does not open a URL
            // itself; the single URL checked below comes from Buy.
            Assert.Equal(SecondaryModalType.TrialRequestLoader, modals.Single().ModalType);
            Assert.Equal("dialogUpgradeToPremium", modals.Single().NavigationParameters.GetValue<string>("navigationSource"));
            var cart = app.Get<Stubs.AmplitudeService>().Events.Last();
            // The source joins the incoming source, this dialog and the button with dots:
            // "dashboard" + ".dialogUpgradeToPremium." + "buttonBuy".
            Assert.Equal(("Launch Cart", "dashboard.dialogUpgradeToPremium.buttonBuy"), (cart.EventName, cart.Properties.Source));
            // The analytics event carries the same cart URL that was opened in the browser.
            Assert.Equal(app.Os.OpenedUrls.Single().OriginalString, cart.Properties.Url);
            Assert.Equal(1, closes());
        }

        [Fact]
        public void UpgradeInMyAccountNeedsALinkAndChecksTheLicenceOnCompletion()
        {
            using var app = new Harness();
            var closes = app.Count<CloseSecondaryModalEvent>();
            var dialog = app.Create<UpgradeSubscriptionInMyAccountViewModel>();

            dialog.LogInCommand.Execute("buttonLogIn");
            dialog.CompletedPurchaseCommand.Execute("buttonCompletedPurchase");

            // With the default environment Log in opens no page and does not mark the browser as
            // opened.
            Assert.Empty(app.Os.OpenedUrls);
            Assert.False(dialog.BrowserWasOpened);
            // Completed purchase shows itself only through the log line that starts a licence
            // check, plus the close counted below.
            Assert.Contains(app.Logs.Messages, m => m.StartsWith("Licence check"));
            Assert.Equal(1, closes());
        }

        [Fact]
        public async Task TheSupportToolIsLaunchedFromDownloadsOrDownloadedFirst()
        {
            // The port is picked before the server starts; another process could take it in
            // between, but loopback use keeps this unlikely.
            var port = FreePort();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // The loop runs on its own task so the test thread can drive the dialog while requests
            // are served.
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    if (context.Request.Url.AbsolutePath == "/support-tool")
                        context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
                    else if (context.Request.Url.AbsolutePath == "/partial")
                    {
                        // The declared length is ten bytes but only three are written before
                        // Abort, so the client sees a body that ends early.
                        context.Response.ContentLength64 = 10;
                        context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
                        context.Response.Abort();
                        // Abort has already ended the response, so the loop skips Close and waits
                        // for the next request.
                        continue;
                    }
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            });

            // Each tuple names the server path and whether that download should end in a launched
            // file: full body yes, 404 no, cut-off body no.
            foreach (var (link, downloaded) in new[] { ("support-tool", true), ("missing", false), ("partial", false) })
            {
                // replace runs after the program's registrations, so this environment service is
                // the one resolved and only the support-tool URL changes.
                using var app = new Harness(replace: services => services.AddSingleton<IEnvironmentService>(new SupportToolLink($"http://127.0.0.1:{port}/{link}")));
                var closes = app.Count<CloseSecondaryModalEvent>();
                // The tool is expected at a fixed name in the recording double's downloads folder.
                var file = Path.Combine(app.Os.DownloadsFolder, "MB-SupportTool.exe");

                app.Create<SELTANIAConfirmationViewModel>().YesCommand.Execute("buttonYes");
                // The download runs in the background, and the close is the signal that the
                // attempt has ended either way.
                Assert.True(SpinWait.SpinUntil(() => closes() == 1, 5000));

                Assert.Equal(downloaded ? new[] { file } : Array.Empty<string>(), app.Os.LaunchedFiles);
                if (downloaded)
                {
                    // The launched contents equal the three bytes the server sent, so the file was
                    // written in full before launch.
                    Assert.Equal(new byte[] { 1, 2, 3 }, app.Os.LaunchedContents[0]);
                    // A second Yes with the file already present launches it again, which the
                    // doubled list and the second close show.
                    app.Create<SELTANIAConfirmationViewModel>().YesCommand.Execute("buttonYes");
                    Assert.Equal(new[] { file, file }, app.Os.LaunchedFiles);
                    Assert.Equal(2, closes());
                }
                else
                {
                    // A failed download shows exactly one SimpleDialog with the translated error
                    // title and body.
                    var dialog = app.Dialogs.Dialogs.Single();
                    Assert.Equal("SimpleDialog", dialog.Name);
                    Assert.Equal(TranslationService.GetValue("DownloadSupportToolError"), dialog.Parameters.GetValue<string>("body"));
                    Assert.Equal(TranslationService.GetValue("DownloadSupportTool"), dialog.Parameters.GetValue<string>("title"));
                    // The failed download must leave no file behind, otherwise a later Yes would
                    // launch a broken tool.
                    Assert.False(File.Exists(file));
                }
            }

            server.Stop();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick a free loopback port, which is read
        /// back and released for the HTTP listener.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Stands in for the environment service: MyAccountURL and CartBaseUrl are read from a new
        /// EnvironmentService on each access, and only SupportToolUrl is the value given to the
        /// constructor.
        /// </summary>
        private class SupportToolLink : IEnvironmentService
        {
            public SupportToolLink(string supportToolUrl)
            {
                SupportToolUrl = supportToolUrl;
            }

            public string MyAccountURL => new EnvironmentService().MyAccountURL;

            public string SupportToolUrl { get; }

            public string CartBaseUrl => new EnvironmentService().CartBaseUrl;
        }
    }
}
