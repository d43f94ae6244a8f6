/*
 * Prism events without payload announcing that a dialog opened or closed.
 */
using Prism.Events;

namespace PelvaZo.Events.Dialogs
{
    public class DialogOpenedEvent : PubSubEvent
    {
    }

    public class DialogClosedEvent : PubSubEvent
    {
    }
}
