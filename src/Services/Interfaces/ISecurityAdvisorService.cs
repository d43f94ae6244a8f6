/*
 * Exposes a single call that refreshes the on-demand states.
 */
namespace PelvaZo.Services.Interfaces
{
    public interface ISecurityAdvisorService
    {
        void UpdateOnDemandStates();
    }
}
