using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Prism.Regions;

namespace PelvaZo.Tests
{
    /// <summary>
    /// Records navigation requests; each region's active view is the name of the last view
    /// navigated to there.
    /// </summary>
    public class RecordingRegionManager : IRegionManager, IRegionCollection
    {
        private readonly Dictionary<string, RecordingRegion> _regions = new();

        public List<(string Region, string Target, NavigationParameters Parameters)> Requests { get; } = new();

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => _regions.TryGetValue(regionName, out var region) ? region : _regions[regionName] = new RecordingRegion();

        public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

        public void RequestNavigate(string regionName, string target) => RequestNavigate(regionName, target, null);

        public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters)
        {
            Requests.Add((regionName, target, navigationParameters));
            ((RecordingRegion)this[regionName]).ActiveView = target;
        }

        public string[] TargetsIn(string regionName) => Requests.Where(r => r.Region == regionName).Select(r => r.Target).ToArray();

        private class RecordingRegion : IRegion
        {
            public object ActiveView { get; set; }

            public IEnumerable<object> ActiveViews => ActiveView == null ? Array.Empty<object>() : new[] { ActiveView };

            public void Deactivate(object view) => Remove(view);

            public void Remove(object view)
            {
                if (Equals(view, ActiveView))
                    ActiveView = null;
            }
        }
    }

    /// <summary>
    /// A UI context that runs Send and Post inline and counts the Sends. Install puts it on the
    /// current thread until disposed.
    /// </summary>
    public class InlineSynchronizationContext : SynchronizationContext, IDisposable
    {
        private SynchronizationContext _previous;

        public int Sends { get; private set; }

        public static InlineSynchronizationContext Install()
        {
            var context = new InlineSynchronizationContext { _previous = Current };
            SetSynchronizationContext(context);
            return context;
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Sends++;
            d(state);
        }

        public override void Post(SendOrPostCallback d, object state) => d(state);

        public void Dispose() => SetSynchronizationContext(_previous);
    }
}
