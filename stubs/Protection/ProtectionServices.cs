// Stand-ins for the parts of the Draberia protection service that the program talks to, which
// this machine cannot have. They report a fresh install: no scan has run, nothing is locked, no
// notification has come. Where the service does something the client sees, a public method here
// does it and raises or publishes what the client's connection to the service would.
using System;
using Draberia.Protection.Interop;
using Microsoft.Extensions.Logging;
using PelvaZo.Events;
using PelvaZo.Services.Dto.Notifications;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;
using PelvaZo.Services.Notifications;
using Prism.Events;

namespace PelvaZo.Stubs
{
    public class RTPService : IRTPService
    {
        public event Action GameModeStarted;

        public void StartGameMode() => GameModeStarted?.Invoke();
    }

    public class ScanService : IScanService
    {
        private readonly IEventAggregator _eventAggregator;

        public ScanService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public ScanState ScanState { get; private set; } = ScanState.Idle;

        public int ThreatsDetected { get; private set; }

        public DateTime? LastScanTime { get; private set; }

        /// <summary>
        /// A scan that the service finished, with the threats it found.
        /// </summary>
        public void FinishScan(int threatsDetected)
        {
            ScanState = ScanState.Completed;
            ThreatsDetected = threatsDetected;
            LastScanTime = DateTime.Now;
            _eventAggregator.GetEvent<ScanStateOrPhaseChangedEvent>().Publish((ScanState.Completed, default(_ScanPhase)));
        }
    }

    public class ScannerController : IScannerController
    {
        private readonly ScanService _scanService;

        public ScannerController(ScanService scanService)
        {
            _scanService = scanService;
        }

        public DateTime? GetLastScanTime() => _scanService.LastScanTime;
    }

    public class TamperProtectionService : ITamperProtectionService
    {
        public bool MySubscriptionLocked { get; set; }

        public bool SettingsLocked { get; set; }

        public bool IsMySubscriptionLocked(bool askForPassword) => MySubscriptionLocked;

        public bool IsSettingsNodeLocked(bool askForPassword) => SettingsLocked;
    }

    public class PoliciesService : IPoliciesService
    {
        public event Action<string> DisplayLanguageChanged;

        public void ChangeDisplayLanguage(string cultureName) => DisplayLanguageChanged?.Invoke(cultureName);
    }

    public record RawNotification(int NotificationType) : IRawNotification;

    public class NotificationsManager : INotificationsManager
    {
        public event Action<ItemChangeType, IRawNotification> ItemChanged;

        public bool AreNotificationsViewed { get; set; } = true;

        /// <summary>
        /// A new notification stored by the service.
        /// </summary>
        public void Deliver(IRawNotification notification) => ItemChanged?.Invoke(ItemChangeType.DbChanged, notification);
    }

    public class SecurityAdvisorService : ISecurityAdvisorService
    {
        private readonly ILogger _logger;

        public SecurityAdvisorService(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<SecurityAdvisorService>();
        }

        public void UpdateOnDemandStates() => _logger.LogInformation("Security advisor: on-demand states updated.");
    }

    public class TrustedAdvisorScoreService : ITrustedAdvisorScoreService
    {
        public event Action<int> ScoreUpdated;

        public int Score { get; private set; }

        public int LastSeenScore { get; private set; }

        public void UpdateLastSeenScore(int score) => LastSeenScore = score;

        public void UpdateScore(int score)
        {
            Score = score;
            ScoreUpdated?.Invoke(score);
        }
    }

    public class MBAMService : IMBAMService
    {
        private readonly IEventAggregator _eventAggregator;

        public MBAMService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public string ShortProductName => "Draberia";

        public string LongProductName => "Draberia Premium";

        /// <summary>
        /// The service stopped answering.
        /// </summary>
        public void StopResponding() => _eventAggregator.GetEvent<ServiceNotRespondingEvent>().Publish();

        /// <summary>
        /// The service offers an update.
        /// </summary>
        public void OfferUpdate() => _eventAggregator.GetEvent<CheckForUpdatesEvent>().Publish(new CheckForUpdatesOptions());
    }
}
