using System.Resources;

namespace PelvaZo.Services
{
    /// <summary>
    /// The program's texts, from Resources/Strings.resx.
    /// </summary>
    public static class TranslationService
    {
        private static readonly ResourceManager Strings = new("PelvaZo.Resources.Strings", typeof(TranslationService).Assembly);

        /// <summary>
        /// An unknown key returns the key itself.
        /// </summary>
        public static string GetValue(string key) => Strings.GetString(key) ?? key;
    }
}
