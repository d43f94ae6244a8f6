/*
 * Hand-written test doubles that record what the code under test asks for instead of acting on it:
 * navigation requests, UI-thread dispatches, opened URLs and launched files, dialogs and log
 * messages. Tests inspect the recorded lists afterwards. The region manager keeps its regions and
 * requests in instance state, so one instance should serve one test. The synchronization context
 * replaces the current thread's context from Install until Dispose, which has to run on the same
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using PelvaZo.Core.Interfaces;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace PelvaZo.Tests
{
    /// <summary>
    /// Records navigation requests. A region shows only what a test activates in it: the name of
    /// a view.
    /// </summary>
    public class RecordingRegionManager : IRegionManager, IRegionCollection
    {
        /// <summary>
        /// Regions are created lazily by the indexer, so ContainsRegionWithName is false until a
        /// name has been indexed or activated.
        /// </summary>
        private readonly Dictionary<string, RecordingRegion> _regions = new();

        public List<(string Region, string Target, NavigationParameters Parameters)> Requests { get; } = new();

        public IRegionCollection Regions => this;

        /// <summary>
        /// An unknown name gets a new empty region that is stored, so repeated lookups return the
        /// same instance.
        /// </summary>
        public IRegion this[string regionName] => _regions.TryGetValue(regionName, out var region) ? region : _regions[regionName] = new RecordingRegion();

        public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

        public bool Remove(string regionName) => _regions.Remove(regionName);

        /// <summary>
        /// The two-argument overload records a null parameters entry.
        /// </summary>
        public void RequestNavigate(string regionName, string target) => RequestNavigate(regionName, target, null);

        public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters)
        {
            // Requests are only recorded; no region's active view changes here, so a test has to
            // call Activate to simulate the navigation taking effect.
            Requests.Add((regionName, target, navigationParameters));
        }

        /// <summary>
        /// The cast holds because the indexer only ever stores RecordingRegion instances.
        /// </summary>
        public void Activate(string regionName, string view) => ((RecordingRegion)this[regionName]).ActiveView = view;

        /// <summary>
        /// Targets come back in request order, with repeats kept.
        /// </summary>
        public string[] TargetsIn(string regionName) => Requests.Where(r => r.Region == regionName).Select(r => r.Target).ToArray();

        private class RecordingRegion : IRegion
        {
            public object ActiveView { get; set; }

            /// <summary>
            /// Yields an empty sequence when nothing is active, otherwise exactly one view.
            /// </summary>
            public IEnumerable<object> ActiveViews => ActiveView == null ? Array.Empty<object>() : new[] { ActiveView };

            /// <summary>
            /// Deactivate and Remove behave the same: they clear the active view only if it is the
            /// one given.
            /// </summary>
            public void Deactivate(object view) => Remove(view);

            public void Remove(object view)
            {
                // The static Equals also handles a null view or a null active view without
                // throwing.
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
            // The current context is captured before it is replaced so that Dispose can put it
            // back.
            var context = new InlineSynchronizationContext { _previous = Current };
            SetSynchronizationContext(context);
            return context;
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            // Only Send is counted, so a test can tell synchronous marshaling apart from Post.
            Sends++;
            d(state);
        }

        /// <summary>
        /// Post also runs inline, so the callback has finished before Post returns.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => d(state);

        public void Dispose() => SetSynchronizationContext(_previous);
    }

    /// <summary>
    /// Records the URLs opened and the processes launched; the Downloads folder is a temp folder.
    /// </summary>
    public class RecordingOSFacilities : IOSFacilities
    {
        public List<Uri> OpenedUrls { get; } = new();

        public List<string> LaunchedFiles { get; } = new();

        /// <summary>
        /// Each instance creates its own folder under the temp path, named by a GUID in its
        /// 32-digit form without hyphens, so parallel tests do not share downloads.
        /// </summary>
        public string DownloadsFolder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PelvaZo.Tests", Guid.NewGuid().ToString("N"))).FullName;

        public void OpenUrl(Uri url) => OpenedUrls.Add(url);

        public string GetDownloadsFolderLocation() => DownloadsFolder;

        /// <summary>
        /// What each launched file held when it was launched.
        /// </summary>
        public List<byte[]> LaunchedContents { get; } = new();

        public void LaunchProcess(string fileName, string arguments, ProcessWindowStyle windowStyle)
        {
            LaunchedFiles.Add(fileName);
            // The bytes are read at launch time, so later changes to the file do not affect what
            // the test sees; a missing file makes this throw.
            LaunchedContents.Add(File.ReadAllBytes(fileName));
        }

        public bool IsSafeMode() => false;
    }

    /// <summary>
    /// Records the dialogs asked for and closes each with Answer.
    /// </summary>
    public class RecordingDialogService : IDialogService
    {
        public List<(string Name, IDialogParameters Parameters)> Dialogs { get; } = new();

        public ButtonResult Answer { get; set; } = ButtonResult.None;

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Dialogs.Add((name, parameters));
            // The callback runs before ShowDialog returns, with whatever Answer holds at that
            // moment (None by default).
            callback(new DialogResult(Answer));
        }
    }

    /// <summary>
    /// Keeps every message logged.
    /// </summary>
    public class RecordingLoggerProvider : ILoggerProvider, ILogger
    {
        private readonly List<string> _messages = new();

        public string[] Messages
        {
            get
            {
                // The copy is taken under the same lock as Log, so readers get a consistent
                // snapshot while other threads keep logging.
                lock (_messages)
                    return _messages.ToArray();
            }
        }

        /// <summary>
        /// Every category shares this single logger, so all messages land in one list.
        /// </summary>
        public ILogger CreateLogger(string categoryName) => this;

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            lock (_messages)
                _messages.Add(formatter(state, exception));
        }

        public void Dispose()
        {
        }
    }
}
