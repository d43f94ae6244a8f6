/*
 * Settings models that IMBSettings loads and saves. Each one returns a fixed SettingId, which
 * MBSettings turns into its JSON file name, so two models with the same id would overwrite one
 * file.
 */
using PelvaZo.Enums;

namespace PelvaZo.Services.Dto
{
    /// <summary>
    /// A settings model, stored under its SettingId.
    /// </summary>
    public interface ISettingsModel
    {
        SettingId SettingId { get; }
    }

    public class ApplicationSettings : ISettingsModel
    {
        public SettingId SettingId => SettingId.ApplicationSettings;

        public bool IdentitySeen { get; set; }

        /// <summary>
        /// Plain counter that starts at zero in a new model.
        /// </summary>
        public int CountOnboardingSeen { get; set; }

        public bool ShowWelcomeToMb5Dialog { get; set; }
    }

    public class SecurityAdvisorSettings : ISettingsModel
    {
        public SettingId SettingId => SettingId.SecurityAdvisorSettings;

        public bool TrustedAdvisorTrialEndedConfirmed { get; set; }
    }
}
