using System;

namespace PelvaZo.Services.Interfaces
{
    public interface IPoliciesService
    {
        /// <summary>
        /// Raised with the new display language's culture name.
        /// </summary>
        event Action<string> DisplayLanguageChanged;
    }
}
