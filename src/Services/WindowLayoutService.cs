/*
 * Empty implementation of IWindowLayoutService, which declares no members.
 */
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Services
{
    public class WindowLayoutService : IWindowLayoutService
    {
    }
}
