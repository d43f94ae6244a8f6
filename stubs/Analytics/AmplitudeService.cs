// Stand-in for the analytics service, which this machine cannot reach: it writes each event and
// its properties to the log, and keeps the events sent, in order.
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using PelvaZo.Services.Dto.Models;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Stubs
{
    public record SentEvent(string EventName, AmplitudeEventProperties Properties);

    public class AmplitudeService : IAmplitudeService
    {
        private readonly ILogger _logger;
        private readonly List<SentEvent> _events = new();

        public AmplitudeService(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<AmplitudeService>();
        }

        public IReadOnlyList<SentEvent> Events
        {
            get
            {
                lock (_events)
                    return _events.ToArray();
            }
        }

        public void AddEvent(string eventName, AmplitudeEventProperties properties = null)
        {
            lock (_events)
                _events.Add(new SentEvent(eventName, properties));
            _logger.LogInformation("Analytics event {EventName} {Properties}", eventName, JsonSerializer.Serialize(properties));
        }
    }
}
