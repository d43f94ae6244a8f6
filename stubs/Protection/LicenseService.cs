// Stand-in for the protection service's licensing and for the licence server, which this machine
// cannot have. It reports the licence of a fresh, unpaid install: no premium, identity or VPN
// features, no trial available, no trial date and no upgrade link. Check() asks the licence
// server, which refuses, so nothing changes. Only a test's own call to SetLicense gives it another
// state.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Draberia.Protection.Interop;
using Microsoft.Extensions.Logging;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Stubs
{
    public class LicenseService : ILicenseService
    {
        private static readonly TimeSpan ServiceDelay = TimeSpan.FromMilliseconds(200);

        private readonly ILogger _logger;

        public LicenseService(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<LicenseService>();
        }

        public event Action<_LicenseStateEnum> LicenseStatePremiumChanged;

        public event Action<bool> PremiumTrialAvailableChanged;

        public event Action<bool> HasVPNFeaturesChanged;

        public event Action<DateTime?> PremiumTrialExpirationDateChanged;

        public bool HasIdentityFeatures { get; private set; }

        public bool HasPremiumFeatures { get; private set; }

        public bool HasVPNFeatures { get; private set; }

        public _LicenseStateEnum LicenseStatePremium { get; private set; } = _LicenseStateEnum.LicenseStateNone;

        public _LicenseStateEnum IdentityStatus => _LicenseStateEnum.LicenseStateNone;

        public bool IsPlusTrial => false;

        public bool PremiumTrialAvailable { get; private set; }

        public DateTime? PremiumTrialExpirationDate { get; private set; }

        public string UpgradeLink { get; private set; }

        /// <summary>
        /// Stable for a machine: derived from its name.
        /// </summary>
        public string MachineId { get; } = new Guid(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName)).AsSpan(0, 16)).ToString();

        public void Check()
        {
            _logger.LogInformation("Licence check: the licence server refused the request, the licence stays as it is.");
        }

        /// <summary>
        /// Ends a running or expired trial, which leaves no licence. Like the service, it reports
        /// the new licence a moment later from its own thread, not before the call returns.
        /// </summary>
        public void EndTrialV2(_LicenseModule licenseModule)
        {
            if (PremiumTrialExpirationDate == null)
                return;

            Task.Delay(ServiceDelay).ContinueWith(_ => SetLicense(_LicenseStateEnum.LicenseStateNone, trialAvailable: PremiumTrialAvailable, upgradeLink: UpgradeLink));
        }

        /// <summary>
        /// For tests only: sets the licence and its upgrade link, and raises the change events of
        /// what changed.
        /// </summary>
        public void SetLicense(_LicenseStateEnum licenseState, bool premium = false, bool identity = false, bool vpn = false, DateTime? trialExpirationDate = null, bool trialAvailable = false, string upgradeLink = null)
        {
            var licenseChanged = licenseState != LicenseStatePremium || premium != HasPremiumFeatures || identity != HasIdentityFeatures;
            var vpnChanged = vpn != HasVPNFeatures;
            var trialDateChanged = trialExpirationDate != PremiumTrialExpirationDate;
            var trialAvailableChanged = trialAvailable != PremiumTrialAvailable;

            LicenseStatePremium = licenseState;
            HasPremiumFeatures = premium;
            HasIdentityFeatures = identity;
            HasVPNFeatures = vpn;
            PremiumTrialExpirationDate = trialExpirationDate;
            PremiumTrialAvailable = trialAvailable;
            UpgradeLink = upgradeLink;

            if (licenseChanged)
                LicenseStatePremiumChanged?.Invoke(licenseState);
            if (vpnChanged)
                HasVPNFeaturesChanged?.Invoke(vpn);
            if (trialDateChanged)
                PremiumTrialExpirationDateChanged?.Invoke(trialExpirationDate);
            if (trialAvailableChanged)
                PremiumTrialAvailableChanged?.Invoke(trialAvailable);
        }
    }
}
