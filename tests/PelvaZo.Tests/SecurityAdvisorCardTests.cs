/*
 * Tests the security advisor card view model: how it follows score updates and scan completion,
 * which modal a click opens depending on whether the trial-ended notice was confirmed, and that
 * unsubscribing stops all later updates. Settings are written before the card is created or
 * between commands, and a setting changed between two clicks changes what the second click opens.
 */
using System.Collections.Generic;
using System.Linq;
using PelvaZo.Enums;
using PelvaZo.Events;
using PelvaZo.Services.Dto;
using PelvaZo.Stubs;
using PelvaZo.ViewModels;
using Xunit;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Tests
{
    public class SecurityAdvisorCardTests
    {
        [Fact]
        public void AScoreUpdateKeepsTheLastSeenScoreAsPrevious()
        {
            using var app = new Harness();
            var scores = app.Get<TrustedAdvisorScoreService>();
            var card = app.Create<SecurityAdvisorCardViewModel>();

            // Two updates trace as previous 70 and score 85, and the service keeps 85 as its last
            // seen score.
            scores.UpdateScore(70);
            scores.UpdateScore(85);

            Assert.Equal((70, 85), (card.PreviousScore, card.Score));
            Assert.Equal(85, scores.LastSeenScore);
        }

        [Fact]
        public void TheFirstScanShowsTheProtectionScoreInsteadOfScanNow()
        {
            using var app = new Harness();
            // The notice is confirmed before the card is created. A finished scan with zero
            // threats still counts as the first scan, and it raises HasFirstScan, then
            // ShowProtectionScore, then ShowScanNow in that order.
            app.Settings.AddOrUpdate<SecurityAdvisorSettings>(s => s.TrustedAdvisorTrialEndedConfirmed = true);
            var card = app.Create<SecurityAdvisorCardViewModel>();
            var changed = new List<string>();
            card.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            Assert.True(card.ShowScanNow);

            app.Get<ScanService>().FinishScan(0);

            Assert.Equal(new[] { nameof(card.HasFirstScan), nameof(card.ShowProtectionScore), nameof(card.ShowScanNow) }, changed);
            Assert.True(card.ShowProtectionScore);
            Assert.False(card.ShowScanNow);
        }

        [Fact]
        public void AClickOpensTheTrialEndedNoticeUntilItIsConfirmed()
        {
            using var app = new Harness();
            var card = app.Create<SecurityAdvisorCardViewModel>();
            var secondary = app.Record<DisplaySecondaryModalEvent, ISecondaryModalEventPayload>();
            var primary = app.Record<DisplayPrimaryModalEvent, IPrimaryModalEventPayload>();

            // Before confirmation, both the card click and view details open the trial-ended
            // notice, each with its own source. Once confirmed, the click opens the advisor as a
            // primary modal on the ThisPc tab.
            card.CardClickedCommand.Execute("card");
            card.ViewDetailsCommand.Execute("viewDetails");
            app.Settings.AddOrUpdate<SecurityAdvisorSettings>(s => s.TrustedAdvisorTrialEndedConfirmed = true);
            card.CardClickedCommand.Execute("card");

            Assert.All(secondary, p => Assert.Equal(SecondaryModalType.TrustedAdvisorTrialEnded, p.ModalType));
            Assert.Equal(new[] { "cardTrustedAdvisor", "cardTrustedAdvisor.viewDetails" }, secondary.Select(p => p.NavigationParameters.GetValue<string>("navigationSource")));
            Assert.Equal(PrimaryModalType.TrustedAdvisor, primary.Single().ModalType);
            Assert.Equal(SecurityAdvisorTab.ThisPc, primary.Single().NavigationParameters.GetValue<SecurityAdvisorTab>("tab"));
            Assert.False(card.ShowTrialEnded);
        }

        [Fact]
        public void AfterUnsubscribingNoUpdateReachesTheCard()
        {
            using var app = new Harness();
            var scores = app.Get<TrustedAdvisorScoreService>();
            var card = app.Create<SecurityAdvisorCardViewModel>();
            scores.UpdateScore(60);
            // The command reads the current score again, so previous and current both read 60
            // before unsubscribing.
            card.UpdateScoreCommand.Execute();
            var changes = 0;
            card.PropertyChanged += (_, _) => changes++;

            // After unsubscribing, neither a new score of 90 nor a scan state event changes the
            // card or raises PropertyChanged.
            card.UnsubscribeServicesCommand.Execute();
            scores.UpdateScore(90);
            app.Events.GetEvent<ScanStateOrPhaseChangedEvent>().Publish(default);

            Assert.Equal((60, 60), (card.PreviousScore, card.Score));
            Assert.Equal(0, changes);
        }
    }
}
