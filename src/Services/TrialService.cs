using System;
using Draberia.Protection.Interop;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Services
{
    public class TrialService : ITrialService
    {
        private readonly ILicenseService _licenseService;

        public TrialService(ILicenseService licenseService)
        {
            _licenseService = licenseService;
        }

        /// <summary>
        /// Whole days left, counting a started day: 1 on the last day, 0 or less once expired, and 0
        /// without a trial date.
        /// </summary>
        public int GetTrialExpirationDays()
        {
            var expirationDate = _licenseService.PremiumTrialExpirationDate;
            return expirationDate == null ? 0 : (int)Math.Ceiling((expirationDate.Value - DateTime.Now).TotalDays);
        }

        /// <summary>
        /// Shown in the last three days of a running trial, and once the licence has expired after
        /// a trial.
        /// </summary>
        public bool ShowTrialExpirationModal() =>
            _licenseService.PremiumTrialExpirationDate != null
            && (_licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateTrial && GetTrialExpirationDays() <= 3
                || _licenseService.LicenseStatePremium == _LicenseStateEnum.LicenseStateExpired);
    }
}
