using Draberia.Protection.Interop;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Extensions
{
    public static class UiUtils
    {
        /// <summary>
        /// The scanner's threats page is due when the last scan finished with threats found.
        /// </summary>
        public static bool ShowScanThreatView(IScanService scanService) =>
            scanService.ScanState == ScanState.Completed && scanService.ThreatsDetected > 0;

        /// <summary>
        /// A running trial or subscription; an expiring one still runs.
        /// </summary>
        public static bool IsLicensedUser(_LicenseStateEnum licenseState) =>
            licenseState is _LicenseStateEnum.LicenseStateTrial or _LicenseStateEnum.LicenseStateExpiring;
    }
}
