/*
 * Marker interface with no members; WindowLayoutService implements it.
 */
namespace PelvaZo.Services.Interfaces
{
    public interface IWindowLayoutService
    {
    }
}
