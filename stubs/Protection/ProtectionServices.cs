// Stand-ins for the parts of the Draberia protection service that the program talks to, which
// this machine cannot have. They report a fresh install: no scan has run, nothing is locked, no
// notification has come. Where the service raises an event, a public method here raises it.
using System;
using Microsoft.Extensions.Logging;
using PelvaZo.Services.Dto.Notifications;
using PelvaZo.Services.Enums;
using PelvaZo.Services.Interfaces;
using PelvaZo.Services.Notifications;

namespace PelvaZo.Stubs
{
    public class RTPService : IRTPService
    {
        public event Action GameModeStarted;

        public void StartGameMode() => GameModeStarted?.Invoke();
    }

    public class ScanService : IScanService
    {
        public ScanState ScanState => ScanState.Idle;

        public int ThreatsDetected => 0;
    }

    public class ScannerController : IScannerController
    {
        public DateTime? GetLastScanTime() => null;
    }

    public class TamperProtectionService : ITamperProtectionService
    {
        public bool IsMySubscriptionLocked(bool askForPassword) => false;

        public bool IsSettingsNodeLocked(bool askForPassword) => false;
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
        public string ShortProductName => "Draberia";

        public string LongProductName => "Draberia Premium";
    }
}
