/*
 * Optional text properties passed with an analytics event to IAmplitudeService.AddEvent; any
 * property left unset stays null.
 */
namespace PelvaZo.Services.Dto.Models
{
    public class AmplitudeEventProperties
    {
        public string Source { get; set; }

        public string Content { get; set; }

        public string Url { get; set; }

        public string Reason { get; set; }

        public string IdtpStatus { get; set; }
    }
}
