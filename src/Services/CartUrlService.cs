/*
 * Builds cart links through MbUrlBuilder. The query holds source=mbwin, the license service's
 * machine id, the reason code as varID, and then any extra parameters, in that order.
 */
using System.Collections.Generic;
using PelvaZo.Services.Builders;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Services
{
    /// <summary>
    /// Cart links carry the program as source, the machine id and the reason code as varID.
    /// </summary>
    public class CartUrlService : ICartUrlService
    {
        private readonly IEnvironmentService _environmentService;
        private readonly ILicenseService _licenseService;

        public CartUrlService(IEnvironmentService environmentService, ILicenseService licenseService)
        {
            _environmentService = environmentService;
            _licenseService = licenseService;
        }

        public string BuildBuyAppUrl(string reasonCode, IDictionary<string, string> additionalQueryParameters = null) =>
            Build(_environmentService.CartBaseUrl, reasonCode, additionalQueryParameters);

        /// <summary>
        /// The identity cart is the cart base with "/identity" appended, and takes no extra
        /// parameters.
        /// </summary>
        public string BuildBuyIdentityUrl(string reasonCode) => Build(_environmentService.CartBaseUrl + "/identity", reasonCode, null);

        private string Build(string baseUrl, string reasonCode, IDictionary<string, string> additionalQueryParameters)
        {
            var url = new MbUrlBuilder(baseUrl);
            url.AddSourceMbWin();
            url.AddMachineId(_licenseService.MachineId);
            // A null reason code still adds the key, as "varID=".
            url.AddAdditionalQueryParameters(new Dictionary<string, string> { { "varID", reasonCode } });
            // Extra parameters come after varID. A key repeating one already added is not
            // replaced, so both appear in the link.
            if (additionalQueryParameters != null)
                url.AddAdditionalQueryParameters(additionalQueryParameters);
            return url.Build();
        }
    }
}
