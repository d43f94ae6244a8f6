using Draberia.Protection.Interop;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Services
{
    public class SubscriptionService : ISubscriptionService
    {
        private readonly ILicenseService _licenseService;

        public SubscriptionService(ILicenseService licenseService)
        {
            _licenseService = licenseService;
        }

        /// <summary>
        /// Shown for a paid licence, one without a trial date, that is expiring or has expired.
        /// </summary>
        public bool ShowSubscriptionExpirationModal() =>
            _licenseService.PremiumTrialExpirationDate == null
            && _licenseService.LicenseStatePremium is _LicenseStateEnum.LicenseStateExpiring or _LicenseStateEnum.LicenseStateExpired;
    }
}
