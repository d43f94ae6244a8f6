using System;
using Draberia.Protection.Interop;

namespace PelvaZo.Services.Interfaces
{
    /// <summary>
    /// The licence as the protection service reports it.
    /// </summary>
    public interface ILicenseService
    {
        event Action<_LicenseStateEnum> LicenseStatePremiumChanged;

        event Action<bool> PremiumTrialAvailableChanged;

        event Action<bool> HasVPNFeaturesChanged;

        event Action<DateTime?> PremiumTrialExpirationDateChanged;

        bool HasIdentityFeatures { get; }

        bool HasPremiumFeatures { get; }

        bool HasVPNFeatures { get; }

        _LicenseStateEnum LicenseStatePremium { get; }

        /// <summary>
        /// The licence state of the identity module.
        /// </summary>
        _LicenseStateEnum IdentityStatus { get; }

        bool IsPlusTrial { get; }

        bool PremiumTrialAvailable { get; }

        DateTime? PremiumTrialExpirationDate { get; }

        string UpgradeLink { get; }

        string MachineId { get; }

        /// <summary>
        /// Asks the licence server for the current licence.
        /// </summary>
        void Check();

        void EndTrialV2(_LicenseModule licenseModule);
    }
}
