using System;
using System.Threading;
using PelvaZo.Core.Interfaces;

namespace PelvaZo.Services
{
    public class TimerService : ITimerService
    {
        /// <summary>
        /// The callback runs on the synchronization context of the caller, if it has one.
        /// </summary>
        public IDisposable CreateAutoResetTimer(TimeSpan interval, Action callback)
        {
            var context = SynchronizationContext.Current;
            return new Timer(_ =>
            {
                if (context == null)
                    callback();
                else
                    context.Post(_ => callback(), null);
            }, null, interval, interval);
        }
    }
}
