/*
 * Link addresses for the account, support-tool and cart pages.
 */
namespace PelvaZo.Services.Interfaces
{
    public interface IEnvironmentService
    {
        string MyAccountURL { get; }

        string SupportToolUrl { get; }

        string CartBaseUrl { get; }
    }
}
