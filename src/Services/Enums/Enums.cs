/*
 * Enumerations shared by the service contracts: the modules passed to ICustomizationService, the
 * customization kinds it returns, and the scan state that IScanService reports.
 */
namespace PelvaZo.Services.Enums
{
    public enum CustomizableModule
    {
        Main,
        MainUi,
        NavigationBar,
        IdentityNavigation,
        Activation,
        Dashboard,
        Identity,
        TrialExpirationDialog,
        UpgradeToPremium
    }

    public enum CustomizationType
    {
        IdentityScanHidden,
        HeaderAndTrayHideRenew,
        HidePremiumUtilities,
        IdentityDisable,
        ForcedKeyActivation,
        WhatsNewTab,
        Stig,
        HideIdentityModule,
        TeamsDialog,
        LegacyUpsell
    }

    public enum ScanState
    {
        /// <summary>
        /// First member, so a default ScanState reads as Idle.
        /// </summary>
        Idle,
        Scanning,
        Completed
    }
}
