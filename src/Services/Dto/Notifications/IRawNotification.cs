/*
 * Minimal contract for a notification carried by ItemChanged: just its numeric type.
 */
namespace PelvaZo.Services.Dto.Notifications
{
    public interface IRawNotification
    {
        int NotificationType { get; }
    }
}
