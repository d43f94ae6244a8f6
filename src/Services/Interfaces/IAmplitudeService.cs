/*
 * Analytics event sink; the properties argument may be left out and then defaults to null.
 */
using PelvaZo.Services.Dto.Models;

namespace PelvaZo.Services.Interfaces
{
    /// <summary>
    /// Usage analytics.
    /// </summary>
    public interface IAmplitudeService
    {
        void AddEvent(string eventName, AmplitudeEventProperties properties = null);
    }
}
