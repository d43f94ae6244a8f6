/*
 * Registers the program's services as singletons and returns the collection for chaining. App then
 * adds the region manager and dialog service and builds the provider. The two services that need
 * file paths are built here with those paths. Every other service has its constructor dependencies
 * resolved by the container the first time it is requested.
 */
using Microsoft.Extensions.DependencyInjection;
using PelvaZo.Core.Identity;
using PelvaZo.Core.Interfaces;
using PelvaZo.Navigation;
using PelvaZo.Services;
using PelvaZo.Services.Interfaces;
using PelvaZo.Services.Notifications;
using PelvaZo.Stubs;
using Prism.Events;

namespace PelvaZo
{
    /// <summary>
    /// The program's services and the stand-ins for the outside systems, all singletons; the
    /// regions and dialogs, which need the views, are added by the application.
    /// </summary>
    public static class ServiceRegistration
    {
        public static IServiceCollection AddPelvaZoServices(this IServiceCollection services, string customizationsFile, string settingsFolder)
        {
            services.AddLogging();
            // One aggregator for the whole program, so publishers and subscribers everywhere meet
            // on the same events.
            services.AddSingleton<IEventAggregator, EventAggregator>();

            // Through AddStandIn, each of these resolves to the same object whether asked for by
            // interface or by class.
            AddStandIn<ILicenseService, LicenseService>(services);
            AddStandIn<IRTPService, RTPService>(services);
            AddStandIn<IScanService, ScanService>(services);
            AddStandIn<IScannerController, ScannerController>(services);
            AddStandIn<ITamperProtectionService, TamperProtectionService>(services);
            AddStandIn<IPoliciesService, PoliciesService>(services);
            AddStandIn<INotificationsManager, NotificationsManager>(services);
            AddStandIn<ISecurityAdvisorService, SecurityAdvisorService>(services);
            AddStandIn<ITrustedAdvisorScoreService, TrustedAdvisorScoreService>(services);
            AddStandIn<IMBAMService, MBAMService>(services);
            AddStandIn<IIdentityApi, IdentityApi>(services);
            AddStandIn<IAmplitudeService, AmplitudeService>(services);

            // A singleton is built on its first resolution. IdentityNavigator captures the
            // synchronization context of that thread, so it should first be resolved on the UI
            // thread.
            services.AddSingleton<IIdentityNavigator, IdentityNavigator>();
            services.AddSingleton<IScannerNavigator, ScannerNavigator>();
            services.AddSingleton<IIdentityCacheService, IdentityCacheService>();
            services.AddSingleton<ICartUrlService, CartUrlService>();
            services.AddSingleton<ITrialService, TrialService>();
            services.AddSingleton<ISubscriptionService, SubscriptionService>();
            // The file is read right away, during registration, so a malformed customizations.json
            // throws before the container exists.
            services.AddSingleton<ICustomizationService>(new CustomizationService(customizationsFile));
            // Built now with the settings folder, not by the container.
            services.AddSingleton<IMBSettings>(new MBSettings(settingsFolder));
            services.AddSingleton<IEnvironmentService, EnvironmentService>();
            services.AddSingleton<ITimerService, TimerService>();
            services.AddSingleton<IOSFacilities, OSFacilities>();
            services.AddSingleton<IWindowLayoutService, WindowLayoutService>();
            // Returned so further registrations can be chained, as App does.
            return services;
        }

        /// <summary>
        /// A stand-in is also registered as itself, for the members through which the outside
        /// system acts on it.
        /// </summary>
        private static void AddStandIn<TInterface, TStandIn>(IServiceCollection services) where TInterface : class where TStandIn : class, TInterface
        {
            // The class itself is registered as a singleton.
            services.AddSingleton<TStandIn>();
            // The interface uses a factory that returns that same instance. Registering the pair
            // with AddSingleton<TInterface, TStandIn> would instead give two separate objects.
            services.AddSingleton<TInterface>(p => p.GetRequiredService<TStandIn>());
        }
    }
}
