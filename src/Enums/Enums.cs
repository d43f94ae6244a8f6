/*
 * Enumerations for the three tiers of modals, why the main window closes, and scanner, security
 * advisor and setting identifiers. The modal enums are nested in the static class Enums, so other
 * code reaches them through using static PelvaZo.Enums.Enums, as Events.cs does.
 */
namespace PelvaZo.Enums
{
    /// <summary>
    /// The modal types; each names its view as the member followed by "View".
    /// </summary>
    public static class Enums
    {
        public enum PrimaryModalType
        {
            About,
            Help,
            Notifications,
            MySubscription,
            VPNConnectionRules_Require,
            VPNConnectionRules_Bypass,
            Scanner,
            TrustedAdvisor
        }

        public enum SecondaryModalType
        {
            IdentityVerifyEmail,
            WelcomeTutorial,
            SubscriptionExpired,
            ActivateSubscription,
            ClaimTrialTipsWindow,
            DraberiaPremium,
            SubscriptionExpiration,
            ServiceNotRespondingDialog,
            TrialExpiration,
            TrustedAdvisorTrialEnded,
            TrialRequestLoader,
            UpgradeToPremium,
            UpgradeSubscriptionInMyAccount,
            SELTANIAConfirmation
        }

        public enum TertiaryModalType
        {
            WelcomeToMb5
        }
    }

    /// <summary>
    /// The payload of MainWindowCloseRequested; App closes the window whatever the reason.
    /// </summary>
    public enum CloseReason
    {
        UserClicked,
        GameModeStarted
    }

    public enum ScannerTab
    {
        ScanStatus
    }

    /// <summary>
    /// Nested, so it is written ScannerEnums.ScannerPage.
    /// </summary>
    public static class ScannerEnums
    {
        public enum ScannerPage
        {
            Threats
        }
    }

    public enum SecurityAdvisorTab
    {
        ThisPc
    }

    public enum SettingId
    {
        ApplicationSettings,
        SecurityAdvisorSettings
    }
}
