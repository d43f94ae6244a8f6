/*
 * Builds purchase links from a reason code; only the app link accepts extra query parameters.
 */
using System.Collections.Generic;

namespace PelvaZo.Services.Interfaces
{
    public interface ICartUrlService
    {
        string BuildBuyAppUrl(string reasonCode, IDictionary<string, string> additionalQueryParameters = null);

        string BuildBuyIdentityUrl(string reasonCode);
    }
}
