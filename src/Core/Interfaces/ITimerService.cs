using System;

namespace PelvaZo.Core.Interfaces
{
    public interface ITimerService
    {
        /// <summary>
        /// Calls the callback every interval until the returned timer is disposed.
        /// </summary>
        IDisposable CreateAutoResetTimer(TimeSpan interval, Action callback);
    }
}
