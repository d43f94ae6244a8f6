/*
 * Gives the trial days left and whether the trial expiration modal shows.
 */
namespace PelvaZo.Services.Interfaces
{
    public interface ITrialService
    {
        int GetTrialExpirationDays();

        bool ShowTrialExpirationModal();
    }
}
