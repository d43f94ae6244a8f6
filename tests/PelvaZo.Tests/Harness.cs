/*
 * Builds a complete service provider for one test: it writes a customizations file to a new
 * temporary folder, registers the program's services against it, and overrides regions, dialogs,
 * OS access and logging with recording doubles. Tests then resolve shared services with Get, build
 * new view models with Create, and watch the event aggregator through Record and Count. Disposing
 * the harness disposes the provider first and then the installed UI context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using PelvaZo.Core.Interfaces;
using PelvaZo.Services.Interfaces;
using PelvaZo.Stubs;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace PelvaZo.Tests
{
    /// <summary>
    /// The program's services and stand-ins as the composition root registers them, with
    /// recording doubles for regions, dialogs and the operating system, on an inline UI context.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        /// <summary>
        /// Installed as soon as the harness is built, before any view model exists; Dispose removes
        /// it last.
        /// </summary>
        private readonly InlineSynchronizationContext _ui = InlineSynchronizationContext.Install();
        private readonly ServiceProvider _services;

        public Harness(string customizations = "{}", Action<IServiceCollection> replace = null)
        {
            // A fresh GUID folder per harness keeps customizations and stored files apart between
            // tests, including tests that run in parallel.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PelvaZo.Tests", Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "customizations.json"), customizations);

            var services = new ServiceCollection().AddPelvaZoServices(Path.Combine(folder, "customizations.json"), folder);
            // Property initializers run before the constructor body, so the recording doubles
            // already exist here.
            services.AddLogging(logging => logging.AddProvider(Logs));
            services.AddSingleton<IRegionManager>(Regions);
            services.AddSingleton<IDialogService>(Dialogs);
            services.AddSingleton<IOSFacilities>(Os);
            // Runs last, so a test's registrations come after the doubles and are the ones
            // GetRequiredService resolves.
            replace?.Invoke(services);
            _services = services.BuildServiceProvider();
        }

        public RecordingRegionManager Regions { get; } = new();

        public RecordingDialogService Dialogs { get; } = new();

        public RecordingOSFacilities Os { get; } = new();

        public RecordingLoggerProvider Logs { get; } = new();

        public IEventAggregator Events => Get<IEventAggregator>();

        public LicenseService License => Get<LicenseService>();

        public IMBSettings Settings => Get<IMBSettings>();

        public string[] SentEvents => Get<AmplitudeService>().Events.Select(e => e.EventName).ToArray();

        public T Get<T>() => _services.GetRequiredService<T>();

        /// <summary>
        /// Each call builds a new instance and takes constructor arguments from the provider, so
        /// the type need not be registered.
        /// </summary>
        public T Create<T>() => ActivatorUtilities.CreateInstance<T>(_services);

        /// <summary>
        /// The payloads published on the event from now on.
        /// </summary>
        public List<TPayload> Record<TEvent, TPayload>() where TEvent : PubSubEvent<TPayload>, new()
        {
            var payloads = new List<TPayload>();
            // The list is the subscriber's target, so the caller holding the list keeps the
            // subscription reachable.
            Events.GetEvent<TEvent>().Subscribe(payloads.Add);
            return payloads;
        }

        /// <summary>
        /// How often the event is published from now on.
        /// </summary>
        public Func<int> Count<TEvent>() where TEvent : PubSubEvent, new()
        {
            var count = 0;
            Events.GetEvent<TEvent>().Subscribe(() => count++);
            // The returned function shares the captured count with the subscribed lambda, which
            // keeps the subscription reachable while the test holds it.
            return () => count;
        }

        public void Dispose()
        {
            _services.Dispose();
            _ui.Dispose();
        }
    }
}
