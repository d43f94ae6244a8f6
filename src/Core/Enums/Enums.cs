/*
 * Enumerations for the identity, main and settings pages, for why an email code check failed, and
 * for the report categories; SettingsPage has no members, so its only value is the default zero.
 */
namespace PelvaZo.Core.Enums
{
    public enum IdentityPage
    {
        Initial,
        Main,
        Landing,
        Email,
        SetupAccountPin,
        Results,
        Error
    }

    public enum MainNavigationPage
    {
        Dashboard,
        Identity,
        Settings
    }

    public enum SettingsPage
    {
    }

    public enum CodeVerificationErrorState
    {
        Invalid,
        Expired,
        Error,
        Exception
    }

    /// <summary>
    /// In the order of the scan report's category menu.
    /// </summary>
    public enum IdentityScanResultCategoryName
    {
        DataBreaches,
        SSN,
        Passwords,
        PersonalInformation,
        Accounts
    }
}
