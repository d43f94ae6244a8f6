using System;
using System.Diagnostics;

namespace PelvaZo.Core.Interfaces
{
    /// <summary>
    /// What the program asks of the operating system.
    /// </summary>
    public interface IOSFacilities
    {
        void OpenUrl(Uri url);

        string GetDownloadsFolderLocation();

        void LaunchProcess(string fileName, string arguments, ProcessWindowStyle windowStyle);

        bool IsSafeMode();
    }
}
