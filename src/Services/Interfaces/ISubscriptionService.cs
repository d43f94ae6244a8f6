/*
 * Decides whether the subscription expiration modal should be shown.
 */
namespace PelvaZo.Services.Interfaces
{
    public interface ISubscriptionService
    {
        bool ShowSubscriptionExpirationModal();
    }
}
