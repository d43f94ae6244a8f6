using System.Text.RegularExpressions;

namespace PelvaZo.Core.Extensions
{
    public static class StringExtensions
    {
        private static readonly Regex EmailPattern = new(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

        /// <summary>
        /// A local part, an @ and a domain with a dot; null and empty are not valid.
        /// </summary>
        public static bool IsValidEmail(this string email) => email != null && EmailPattern.IsMatch(email);
    }
}
