/*
 * Drives the main header view model through a Harness that wires its dependencies, publishes Prism
 * events and records what comes back. The tests check the trial badge, the buy link, the
 * notification read mark, and the commands that open modals. Each test builds its own Harness in a
 * using block, so no license, setting or subscription carries over between tests. Recorders and
 * counters are attached after the view model is created, so they only see what its commands
 * publish afterwards.
 */
using System;
using System.Linq;
using Draberia.Protection.Interop;
using PelvaZo.Events;
using PelvaZo.Stubs;
using PelvaZo.ViewModels;
using Prism.Commands;
using Xunit;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Tests
{
    public class MainHeaderTests
    {
        /// <summary>
        /// 116 hours left (4*24+20) is under five days yet reads as five, so a started day counts
        /// as a whole day. With 3 hours left the text reads as today, and an expiry 3 hours in the
        /// past clears the text and hides the badge.
        /// </summary>
        [Theory]
        [InlineData(4 * 24 + 20.0, "Expires in 5 days", true)]
        [InlineData(3.0, "Expires today", true)]
        [InlineData(-3.0, "", false)]
        public void TheTrialBadgeCountsTheDaysLeft(double hoursLeft, string text, bool shown)
        {
            using var app = new Harness();
            // The license is set before Create, so the header is built against this trial state
            // and its values are read straight afterwards.
            app.License.SetLicense(_LicenseStateEnum.LicenseStateTrial, premium: true, trialExpirationDate: DateTime.Now.AddHours(hoursLeft));
            var header = app.Create<MainHeaderViewModel>();

            Assert.Equal(text, header.TrialExpiresInDays);
            Assert.Equal(shown, header.ShowTrialBadge);
        }

        [Fact]
        public void BuyNowOpensTheCartAndReportsItsLink()
        {
            using var app = new Harness();
            var header = app.Create<MainHeaderViewModel>();

            header.BuyNowCommand.Execute();

            // Single requires exactly one opened address. Its varID shows that the header's own
            // buy-now reason reached the link, and the same address must then appear in the one
            // reported event.
            var url = app.Os.OpenedUrls.Single().AbsoluteUri;
            Assert.Contains("varID=mb5-header-buynow", url);
            var sent = app.Get<AmplitudeService>().Events.Single();
            Assert.Equal(("Launch Cart", url, "mainHeader.buttonBuyNow"), (sent.EventName, sent.Properties.Url, sent.Properties.Source));
        }

        [Fact]
        public void NotificationsOpenOnceAndMarkRead()
        {
            using var app = new Harness();
            // Notifications start as unviewed, so the first command has something to open and then
            // mark as read.
            app.Get<NotificationsManager>().AreNotificationsViewed = false;
            var header = app.Create<MainHeaderViewModel>();
            var opened = app.Record<DisplayPrimaryModalEvent, IPrimaryModalEventPayload>();

            header.ShowNotificationsCommand.Execute();
            // The centre-opened event is published between the two commands, so the second command
            // finds the centre open. The single recorded modal shows it is not opened again, and
            // the read mark ends up set.
            app.Events.GetEvent<NotificationsCenterOpenedEvent>().Publish();
            header.ShowNotificationsCommand.Execute();

            Assert.Equal(PrimaryModalType.Notifications, opened.Single().ModalType);
            Assert.True(header.AreNotificationsRead);
        }

        /// <summary>
        /// Only type 11 leaves the read mark in place; types 10 and 24 clear it.
        /// </summary>
        [Theory]
        [InlineData(10, false)]
        [InlineData(11, true)]
        [InlineData(24, false)]
        public void ANewNotificationMarksUnreadByItsType(int notificationType, bool stillRead)
        {
            using var app = new Harness();
            var header = app.Create<MainHeaderViewModel>();

            app.Get<NotificationsManager>().Deliver(new RawNotification(notificationType));

            Assert.Equal(stillRead, header.AreNotificationsRead);
        }

        [Fact]
        public void NotificationsArrivingWhileTheCenterIsOpenLeaveTheReadMark()
        {
            using var app = new Harness();
            var header = app.Create<MainHeaderViewModel>();
            // While the centre is open, a delivered notification keeps the mark read. After the
            // closed event the same delivery clears it, so the order of the two publishes matters.
            app.Events.GetEvent<NotificationsCenterOpenedEvent>().Publish();

            app.Get<NotificationsManager>().Deliver(new RawNotification(1));
            Assert.True(header.AreNotificationsRead);

            app.Events.GetEvent<NotificationsCenterClosedEvent>().Publish();
            app.Get<NotificationsManager>().Deliver(new RawNotification(1));
            Assert.False(header.AreNotificationsRead);
        }

        [Fact]
        public void MySubscriptionChecksTheLicenceAndOpensItsModal()
        {
            using var app = new Harness();
            var header = app.Create<MainHeaderViewModel>();
            var opened = app.Record<DisplayPrimaryModalEvent, IPrimaryModalEventPayload>();

            header.ViewMySubscriptionCommand.Execute();

            // The license check is seen only through a log line starting with "Licence check", so
            // changing that wording breaks this test.
            Assert.Contains(app.Logs.Messages, m => m.StartsWith("Licence check"));
            Assert.Equal(PrimaryModalType.MySubscription, opened.Single().ModalType);
        }

        [Fact]
        public void HeaderCommandsCloseTheOpenModalsAndPublishTheirOwn()
        {
            using var app = new Harness();
            var header = app.Create<MainHeaderViewModel>();
            var primaryCloses = app.Count<ClosePrimaryModalEvent>();
            var secondaryCloses = app.Count<CloseSecondaryModalEvent>();
            var primary = app.Record<DisplayPrimaryModalEvent, IPrimaryModalEventPayload>();
            var secondary = app.Record<DisplaySecondaryModalEvent, ISecondaryModalEventPayload>();

            // Each of the five commands closes both the primary and the secondary layer before
            // publishing its own modal, which gives five closes of each. About and Help go to the
            // primary layer, while the tutorial, renew and activate commands go to the secondary
            // layer in command order. Only the tutorial command sends a usage event.
            foreach (var command in new[] { header.ViewAboutCommand, header.ViewHelpCommand, header.ViewTutorialCommand, header.RenewCommand, header.ActivateSubscriptionCommand })
                command.Execute();

            Assert.Equal((5, 5), (primaryCloses(), secondaryCloses()));
            Assert.Equal(new[] { PrimaryModalType.About, PrimaryModalType.Help }, primary.Select(p => p.ModalType));
            Assert.Equal(new[] { SecondaryModalType.WelcomeTutorial, SecondaryModalType.SubscriptionExpired, SecondaryModalType.ActivateSubscription }, secondary.Select(p => p.ModalType));
            Assert.Equal(new[] { "Show DashboardTutorial" }, app.SentEvents);
        }
    }
}
