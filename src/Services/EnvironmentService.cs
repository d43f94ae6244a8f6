/*
 * Returns constant link addresses for IEnvironmentService; each property yields the same fixed
 * string, and nothing is read from configuration.
 */
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Services
{
    public class EnvironmentService : IEnvironmentService
    {
        public string MyAccountURL => "https://links.vendor.example/link/my-account";

        public string SupportToolUrl => "https://links.vendor.example/link/support-tool";

        public string CartBaseUrl => "https://links.vendor.example/link/cart";
    }
}
