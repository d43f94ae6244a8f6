using System;
using System.IO;

namespace PelvaZo.Tests
{
    public static class TestPaths
    {
        /// <summary>
        /// The src folder of the checkout the tests were built from.
        /// </summary>
        public static string Source
        {
            get
            {
                var directory = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(directory.FullName, "src", "PelvaZo.csproj")))
                    directory = directory.Parent;
                return Path.Combine(directory.FullName, "src");
            }
        }
    }
}
