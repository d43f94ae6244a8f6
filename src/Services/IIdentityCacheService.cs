using PelvaZo.Models.Identity;
using PelvaZo.Services.Dto.Identity;

namespace PelvaZo.Services
{
    /// <summary>
    /// Keeps the address and the results of the identity scan between the identity pages.
    /// </summary>
    public interface IIdentityCacheService
    {
        /// <summary>
        /// Never null: empty until an address is entered, and after ResetCache.
        /// </summary>
        string Email { get; set; }

        /// <summary>
        /// Null until UpdateScanResults, and after ResetCache.
        /// </summary>
        IdentityScanResultsModel IdentityScanResults { get; }

        void UpdateScanResults(IdentityScanResultsDto identityScanResultsDto);

        void ResetCache();
    }
}
