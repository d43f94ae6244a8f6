/*
 * Tests small support pieces: email validation, query building and escaping for link URLs, which
 * license states count as licensed, the modal event publish overloads, the main-content navigation
 * parameter factories, and translation coverage. Each test builds its own objects and shares no
 * state with the others. Only the translation test touches the file system; it scans the source
 * folder found by TestPaths.Source and checks that each key found there resolves to a text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Draberia.Protection.Interop;
using PelvaZo.Core.Enums;
using PelvaZo.Core.Events;
using PelvaZo.Core.Extensions;
using PelvaZo.Events;
using PelvaZo.Extensions;
using PelvaZo.Services;
using PelvaZo.Services.Builders;
using Prism.Events;
using Prism.Regions;
using Xunit;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Tests
{
    public class SupportTypesTests
    {
        [Theory]
        [InlineData("user@example.com", true)]
        [InlineData("user@example", false)]
        [InlineData("user example@example.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsValidEmail(string email, bool valid)
        {
            // The null case calls the extension on a null reference, so the extension itself has
            // to return false for null instead of throwing.
            Assert.Equal(valid, email.IsValidEmail());
        }

        [Fact]
        public void MbUrlBuilderAddsSourceMachineIdAndEscapedParameters()
        {
            var url = new MbUrlBuilder("https://links.example/link/cart");
            url.AddSourceMbWin();
            url.AddMachineId("machine 1");
            url.AddAdditionalQueryParameters(new Dictionary<string, string> { { "varID", "a&b=c" } });

            // Parameters appear in the order they were added; the space becomes %20, and the & and
            // = inside the value become %26 and %3D so they cannot split the query.
            Assert.Equal("https://links.example/link/cart?source=mbwin&machineId=machine%201&varID=a%26b%3Dc", url.Build());
            // With nothing added, a URL that already has a query is returned unchanged.
            Assert.Equal("https://links.example/link?x=1", new MbUrlBuilder("https://links.example/link?x=1").Build());

            var withQuery = new MbUrlBuilder("https://links.example/link?x=1");
            withQuery.AddSourceMbWin();
            // Because the base URL already has a query, the new parameter is joined with & rather
            // than a second ?.
            Assert.Equal("https://links.example/link?x=1&source=mbwin", withQuery.Build());
        }

        [Theory]
        [InlineData(_LicenseStateEnum.LicenseStateTrial, true)]
        [InlineData(_LicenseStateEnum.LicenseStateExpiring, true)]
        [InlineData(_LicenseStateEnum.LicenseStateNone, false)]
        [InlineData(_LicenseStateEnum.LicenseStateTrialExpired, false)]
        [InlineData(_LicenseStateEnum.LicenseStateExpired, false)]
        [InlineData(_LicenseStateEnum.LicenseStateDead, false)]
        public void IsLicensedUser(_LicenseStateEnum state, bool licensed)
        {
            Assert.Equal(licensed, UiUtils.IsLicensedUser(state));
        }

        [Fact]
        public void ModalPublishOverloadsHandOnTheTypeAndTheParameters()
        {
            var events = new EventAggregator();
            IPrimaryModalEventPayload primary = null;
            ISecondaryModalEventPayload secondary = null;
            ITertiaryModalEventPayload tertiary = null;
            events.GetEvent<DisplayPrimaryModalEvent>().Subscribe(p => primary = p, ThreadOption.UIThread);
            events.GetEvent<DisplaySecondaryModalEvent>().Subscribe(p => secondary = p);
            events.GetEvent<DisplayTertiaryModalEvent>().Subscribe(p => tertiary = p);
            var parameters = new NavigationParameters { { "source", "test" } };

            // The overloads that take only a modal type publish a payload whose
            // NavigationParameters is null; the assertions below check this for the primary and
            // tertiary events.
            events.GetEvent<DisplayPrimaryModalEvent>().Publish(PrimaryModalType.About);
            events.GetEvent<DisplaySecondaryModalEvent>().Publish(SecondaryModalType.DraberiaPremium, parameters);
            events.GetEvent<DisplayTertiaryModalEvent>().Publish(TertiaryModalType.WelcomeToMb5);

            Assert.Equal(PrimaryModalType.About, primary.ModalType);
            Assert.Null(primary.NavigationParameters);
            Assert.Equal(SecondaryModalType.DraberiaPremium, secondary.ModalType);
            // Same checks reference identity, so the payload carries the caller's parameters
            // object rather than a copy.
            Assert.Same(parameters, secondary.NavigationParameters);
            Assert.Equal(TertiaryModalType.WelcomeToMb5, tertiary.ModalType);
            Assert.Null(tertiary.NavigationParameters);
        }

        [Fact]
        public void MainContentNavigationParamsNameTheirPages()
        {
            Assert.Equal(MainNavigationPage.Dashboard, IMainContentRegionNavigationParams.Dashboard.NavigationPage);

            // IsType fails unless the factory returns exactly this class, and it hands back the
            // cast value for the page checks.
            var identity = Assert.IsType<IdentityMainContentRegionNavigationParams>(IMainContentRegionNavigationParams.Identity());
            Assert.Equal(MainNavigationPage.Identity, identity.NavigationPage);
            Assert.Equal(IdentityPage.Initial, identity.IdentityPage);

            var settings = Assert.IsType<SettingsMainContentRegionNavigationParams>(IMainContentRegionNavigationParams.Settings());
            Assert.Equal(MainNavigationPage.Settings, settings.NavigationPage);
        }

        [Fact]
        public void EveryTranslationKeyOfTheCodeHasAText()
        {
            // GetFiles without a search option reads only the top level of the src folder. The
            // first pattern takes the argument text of a GetValue call with no nested parentheses;
            // the second takes the first quoted word passed to new TrialBenefits. Every quoted
            // word in that argument text then counts as a key, so a call choosing between two
            // literals yields both.
            var keys = Directory.GetFiles(TestPaths.Source, "*.cs")
                .Select(File.ReadAllText)
                .SelectMany(code => Regex.Matches(code, @"TranslationService\.GetValue\(([^()]*)\)").Select(m => m.Groups[1].Value)
                    .Concat(Regex.Matches(code, @"new TrialBenefits\((""\w+"")").Select(m => m.Groups[1].Value)))
                .SelectMany(arguments => Regex.Matches(arguments, @"""(\w+)""").Select(m => m.Groups[1].Value))
                .Distinct()
                .ToList();

            // Pinning the count at 71 makes adding or dropping a key in the source fail this test
            // until the number is updated.
            Assert.Equal(71, keys.Count);
            // This works as a presence check because an unknown key comes back as itself, as the
            // next line shows.
            Assert.All(keys, key => Assert.NotEqual(key, TranslationService.GetValue(key)));
            Assert.Equal("NoSuchKey", TranslationService.GetValue("NoSuchKey"));
            // The stored text holds a format placeholder, so formatting it with 5 gives "Expires
            // in 5 days".
            Assert.Equal("Expires in 5 days", string.Format(TranslationService.GetValue("ExpiresInXDays"), 5));
        }
    }
}
