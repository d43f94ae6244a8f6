using System;

namespace PelvaZo.Services.Interfaces
{
    /// <summary>
    /// Real-time protection.
    /// </summary>
    public interface IRTPService
    {
        event Action GameModeStarted;
    }
}
