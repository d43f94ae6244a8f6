/*
 * Builds the dependency injection container and shows the main window. AddPelvaZoServices supplies
 * the program's services; the region manager and dialog service are added here because both take
 * CreateView as their factory for views. CreateView looks a navigation name up in the Views table,
 * creates the view with its parameterless constructor and resolves a fresh view model from the
 * container. Because it reads _services, the container must be built before any region or dialog
 * asks for a view. The main window's lifecycle is passed on as event aggregator events, and the
 * container is disposed on exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using PelvaZo.Events;
using PelvaZo.ViewModels;
using PelvaZo.ViewModels.Dialogs;
using PelvaZo.Views;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace PelvaZo
{
    /// <summary>
    /// The composition root: builds the services, registers the views under their navigation
    /// names and shows the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Navigation name to view type and view model type; the views of screens this project does
        /// not hold show their title only, and those that open as modals can be closed.
        /// </summary>
        private static readonly Dictionary<string, (Type View, Type ViewModel)> Views = new()
        {
            { nameof(MainHeaderView), (typeof(MainHeaderView), typeof(MainHeaderViewModel)) },
            { nameof(MainNavigationBarView), (typeof(MainNavigationBarView), typeof(MainNavigationBarViewModel)) },
            { nameof(DashboardView), (typeof(DashboardView), typeof(SecurityAdvisorCardViewModel)) },
            { nameof(DashboardWithBlogView), (typeof(DashboardWithBlogView), typeof(SecurityAdvisorCardViewModel)) },
            { nameof(DashboardTeamsView), (typeof(DashboardTeamsView), typeof(SecurityAdvisorCardViewModel)) },
            { nameof(LearnView), (typeof(LearnView), typeof(LearnViewModel)) },
            { nameof(AboutView), (typeof(AboutView), typeof(TitleOnlyModalViewModel)) },
            { nameof(HelpView), (typeof(HelpView), typeof(TitleOnlyModalViewModel)) },
            { nameof(NotificationsView), (typeof(NotificationsView), typeof(TitleOnlyModalViewModel)) },
            { nameof(MySubscriptionView), (typeof(MySubscriptionView), typeof(TitleOnlyModalViewModel)) },
            { nameof(ScannerView), (typeof(ScannerView), typeof(TitleOnlyModalViewModel)) },
            { nameof(TrustedAdvisorView), (typeof(TrustedAdvisorView), typeof(TitleOnlyModalViewModel)) },
            { nameof(VPNConnectionRulesView), (typeof(VPNConnectionRulesView), typeof(TitleOnlyModalViewModel)) },
            { nameof(WelcomeTutorialView), (typeof(WelcomeTutorialView), typeof(TitleOnlyModalViewModel)) },
            { nameof(SubscriptionExpiredView), (typeof(SubscriptionExpiredView), typeof(TitleOnlyModalViewModel)) },
            { nameof(ActivateSubscriptionView), (typeof(ActivateSubscriptionView), typeof(TitleOnlyModalViewModel)) },
            { nameof(ClaimTrialTipsWindowView), (typeof(ClaimTrialTipsWindowView), typeof(TitleOnlyModalViewModel)) },
            { nameof(DraberiaPremiumView), (typeof(DraberiaPremiumView), typeof(TitleOnlyModalViewModel)) },
            { nameof(SubscriptionExpirationView), (typeof(SubscriptionExpirationView), typeof(TitleOnlyModalViewModel)) },
            { nameof(TrialRequestLoaderView), (typeof(TrialRequestLoaderView), typeof(TitleOnlyModalViewModel)) },
            { nameof(ServiceNotRespondingDialogView), (typeof(ServiceNotRespondingDialogView), typeof(TitleOnlyModalViewModel)) },
            { nameof(CheckForUpdatesView), (typeof(CheckForUpdatesView), typeof(TitleOnlyModalViewModel)) },
            { nameof(WelcomeToMb5View), (typeof(WelcomeToMb5View), typeof(TitleOnlyModalViewModel)) },
            { nameof(SettingsView), (typeof(SettingsView), null) },
            { nameof(IdentityView), (typeof(IdentityView), typeof(IdentityViewModel)) },
            { nameof(IdentityDetailsView), (typeof(IdentityDetailsView), typeof(IdentityDetailsViewModel)) },
            { nameof(IdentityEmailEntryView), (typeof(IdentityEmailEntryView), typeof(IdentityEmailEntryViewModel)) },
            { nameof(IdentityVerifyEmailView), (typeof(IdentityVerifyEmailView), typeof(IdentityEmailVerificationViewModel)) },
            { nameof(IdentityScanInProgressView), (typeof(IdentityScanInProgressView), typeof(IdentityScanInProgressViewModel)) },
            { nameof(IdentityScanResultsView), (typeof(IdentityScanResultsView), typeof(IdentityScanResultsViewModel)) },
            { nameof(IdentityScanResultsInfoView), (typeof(IdentityScanResultsInfoView), typeof(IdentityScanResultsInfoViewModel)) },
            { nameof(IdentityDataBreachesView), (typeof(IdentityDataBreachesView), typeof(IdentityDataBreachesViewModel)) },
            { nameof(IdentityAccountsView), (typeof(IdentityAccountsView), typeof(IdentityAccountsViewModel)) },
            { nameof(IdentitySsnView), (typeof(IdentitySsnView), typeof(IdentitySsnViewModel)) },
            { nameof(IdentityPasswordsView), (typeof(IdentityPasswordsView), typeof(IdentityPasswordsViewModel)) },
            { nameof(IdentityPersonalInformationView), (typeof(IdentityPersonalInformationView), typeof(IdentityPersonalInformationViewModel)) },
            { nameof(IdentityCategoryResultsNotFoundView), (typeof(IdentityCategoryResultsNotFoundView), typeof(IdentityCategoryResultsNotFoundViewModel)) },
            { nameof(IdentityScanErrorView), (typeof(IdentityScanErrorView), typeof(IdentityScanErrorViewModel)) },
            { nameof(SimpleDialog), (typeof(SimpleDialog), typeof(SimpleDialogViewModel)) },
            { nameof(TrialExpirationView), (typeof(TrialExpirationView), typeof(TrialExpirationViewModel)) },
            { nameof(TrustedAdvisorTrialEndedView), (typeof(TrustedAdvisorTrialEndedView), typeof(TrustedAdvisorTrialEndedViewModel)) },
            { nameof(UpgradeToPremiumView), (typeof(UpgradeToPremiumView), typeof(UpgradeToPremiumViewModel)) },
            { nameof(UpgradeSubscriptionInMyAccountView), (typeof(UpgradeSubscriptionInMyAccountView), typeof(UpgradeSubscriptionInMyAccountViewModel)) },
            { nameof(SELTANIAConfirmationView), (typeof(SELTANIAConfirmationView), typeof(SELTANIAConfirmationViewModel)) }
        };

        /// <summary>
        /// Null until OnStartup builds the container; CreateView and OnExit both read it.
        /// </summary>
        private ServiceProvider _services;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // customizations.json is looked up next to the executable, and settings live in a
            // PelvaZo folder under the user's local application data.
            var services = new ServiceCollection().AddPelvaZoServices(
                Path.Combine(AppContext.BaseDirectory, "customizations.json"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelvaZo"));
            // Registered as the concrete class so it can be fetched as RegionManager below; the
            // delegate only reads _services when it is called, which is after the container is
            // built.
            services.AddSingleton(new RegionManager(CreateView));
            // The interface resolves to that same instance, so every consumer shares one region
            // manager whether it asks for the class or the interface.
            services.AddSingleton<IRegionManager>(p => p.GetRequiredService<RegionManager>());
            // Built here rather than by the container, with the same view factory as the region
            // manager.
            services.AddSingleton<IDialogService>(new DialogService(CreateView));
            // From here on CreateView can resolve view models; a view requested before this point
            // would find _services null.
            _services = services.BuildServiceProvider();

            // Hands the shared region manager to RegionHost through its static property.
            RegionHost.RegionManager = _services.GetRequiredService<RegionManager>();
            var eventAggregator = _services.GetRequiredService<IEventAggregator>();
            // ActivatorUtilities fills the view model's constructor from the container without the
            // view model being registered itself.
            var mainWindow = new MainWindow { DataContext = ActivatorUtilities.CreateInstance<MainWindowViewModel>(_services) };
            // Activation and closing are turned into events, so services learn of them without
            // referring to the window.
            mainWindow.Activated += (_, _) => eventAggregator.GetEvent<MainWindowActivated>().Publish();
            mainWindow.Closed += (_, _) => eventAggregator.GetEvent<MainWindowClosed>().Publish();
            // ThreadOption.UIThread runs Close on the UI thread even when the request is published
            // from another thread. The CloseReason payload is ignored, so every reason closes the
            // window.
            eventAggregator.GetEvent<MainWindowCloseRequested>().Subscribe(_ => mainWindow.Close(), ThreadOption.UIThread);

            // Set before Show so the application treats this window as its main one.
            MainWindow = mainWindow;
            mainWindow.Show();
            // Published only after Show, so subscribers see a window that is already visible.
            eventAggregator.GetEvent<MainWindowOpened>().Publish();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The null check covers an exit before the container was built. Disposing the provider
            // disposes the disposable services it created.
            _services?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Creates the view registered under the name, with a new view model as its DataContext.
        /// </summary>
        private (object View, object ViewModel) CreateView(string name)
        {
            // An unregistered name throws KeyNotFoundException.
            var (viewType, viewModelType) = Views[name];
            // Every view needs a public parameterless constructor and must be a FrameworkElement,
            // or the cast fails.
            var view = (FrameworkElement)Activator.CreateInstance(viewType);
            // Each call builds a new view model with dependencies from the container. SettingsView
            // has no view model type and gets null.
            var viewModel = viewModelType == null ? null : ActivatorUtilities.CreateInstance(_services, viewModelType);
            // When there is no view model, DataContext is left alone, so the view keeps whatever
            // it inherits.
            if (viewModel != null)
                view.DataContext = viewModel;
            // The view model in the tuple may be null.
            return (view, viewModel);
        }
    }
}
