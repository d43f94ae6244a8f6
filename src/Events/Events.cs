/*
 * Prism events for opening and closing the three tiers of modals, for the main window's lifecycle,
 * and for scan and notification center changes. Each Display event carries an interface payload.
 * Its extra Publish overload wraps the modal type and optional navigation parameters in the
 * matching record, so callers need not build one. App publishes the MainWindowOpened,
 * MainWindowActivated and MainWindowClosed events and subscribes to MainWindowCloseRequested.
 */
using Draberia.Protection.Interop;
using PelvaZo.Enums;
using PelvaZo.Services.Enums;
using Prism.Events;
using Prism.Regions;
using static PelvaZo.Enums.Enums;

namespace PelvaZo.Events
{
    public interface IPrimaryModalEventPayload
    {
        PrimaryModalType ModalType { get; }

        NavigationParameters NavigationParameters { get; }
    }

    public interface ISecondaryModalEventPayload
    {
        SecondaryModalType ModalType { get; }

        NavigationParameters NavigationParameters { get; }
    }

    public interface ITertiaryModalEventPayload
    {
        TertiaryModalType ModalType { get; }

        NavigationParameters NavigationParameters { get; }
    }

    /// <summary>
    /// Records, so two payloads with the same modal type and the same parameters object compare
    /// equal.
    /// </summary>
    public record PrimaryModalEventPayload(PrimaryModalType ModalType, NavigationParameters NavigationParameters) : IPrimaryModalEventPayload;

    public record SecondaryModalEventPayload(SecondaryModalType ModalType, NavigationParameters NavigationParameters) : ISecondaryModalEventPayload;

    public record TertiaryModalEventPayload(TertiaryModalType ModalType, NavigationParameters NavigationParameters) : ITertiaryModalEventPayload;

    public class DisplayPrimaryModalEvent : PubSubEvent<IPrimaryModalEventPayload>
    {
        /// <summary>
        /// When navigationParameters is omitted, the payload's NavigationParameters is null.
        /// </summary>
        public void Publish(PrimaryModalType modalType, NavigationParameters navigationParameters = null) => Publish(new PrimaryModalEventPayload(modalType, navigationParameters));
    }

    public class DisplaySecondaryModalEvent : PubSubEvent<ISecondaryModalEventPayload>
    {
        public void Publish(SecondaryModalType modalType, NavigationParameters navigationParameters = null) => Publish(new SecondaryModalEventPayload(modalType, navigationParameters));
    }

    public class DisplayTertiaryModalEvent : PubSubEvent<ITertiaryModalEventPayload>
    {
        public void Publish(TertiaryModalType modalType, NavigationParameters navigationParameters = null) => Publish(new TertiaryModalEventPayload(modalType, navigationParameters));
    }

    /// <summary>
    /// The close events carry nothing, so a subscriber closes whatever modal of that tier is open.
    /// </summary>
    public class ClosePrimaryModalEvent : PubSubEvent
    {
    }

    public class CloseSecondaryModalEvent : PubSubEvent
    {
    }

    public class CloseTertiaryModalEvent : PubSubEvent
    {
    }

    public class MainWindowOpened : PubSubEvent
    {
    }

    public class MainWindowActivated : PubSubEvent
    {
    }

    public class MainWindowClosed : PubSubEvent
    {
    }

    /// <summary>
    /// App subscribes on the UI thread and closes the main window; the reason is not used there.
    /// </summary>
    public class MainWindowCloseRequested : PubSubEvent<CloseReason>
    {
    }

    public class CheckForUpdatesOptions
    {
    }

    public class CheckForUpdatesEvent : PubSubEvent<CheckForUpdatesOptions>
    {
    }

    public class ServiceNotRespondingEvent : PubSubEvent
    {
    }

    /// <summary>
    /// State and phase travel together as one named tuple, so a subscriber gets both from a single
    /// publish.
    /// </summary>
    public class ScanStateOrPhaseChangedEvent : PubSubEvent<(ScanState ScanState, _ScanPhase ScanPhase)>
    {
    }

    public class NotificationsCenterOpenedEvent : PubSubEvent
    {
    }

    public class NotificationsCenterClosedEvent : PubSubEvent
    {
    }
}
