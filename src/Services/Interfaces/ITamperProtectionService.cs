namespace PelvaZo.Services.Interfaces
{
    /// <summary>
    /// Tamper protection can lock parts of the program behind a password.
    /// </summary>
    public interface ITamperProtectionService
    {
        bool IsMySubscriptionLocked(bool askForPassword);

        bool IsSettingsNodeLocked(bool askForPassword);
    }
}
