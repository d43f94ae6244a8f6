/*
 * Thin wrappers over the Windows shell and environment. Both launch methods set UseShellExecute,
 * so a URL opens in its default handler and the shell resolves a file name.
 */
using System;
using System.Diagnostics;
using System.IO;
using PelvaZo.Core.Interfaces;

namespace PelvaZo.Services
{
    public class OSFacilities : IOSFacilities
    {
        public void OpenUrl(Uri url)
        {
            Process.Start(new ProcessStartInfo(url.AbsoluteUri) { UseShellExecute = true });
        }

        /// <summary>
        /// The path is the user profile folder plus Downloads, for example
        /// &lt;profile&gt;\Downloads.
        /// </summary>
        public string GetDownloadsFolderLocation() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

        public void LaunchProcess(string fileName, string arguments, ProcessWindowStyle windowStyle)
        {
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = true, WindowStyle = windowStyle });
        }

        /// <summary>
        /// Windows sets SAFEBOOT_OPTION when it starts in safe mode.
        /// </summary>
        public bool IsSafeMode() => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SAFEBOOT_OPTION"));
    }
}
