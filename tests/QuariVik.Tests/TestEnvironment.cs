using System;
using System.IO;

namespace QuariVik.Tests
{
    /// <summary>
    /// Points the application data folder at a temporary folder for the whole test run. Statics such as
    /// QuariVik.Config read the folder once per process, so every test touches <see cref="AppData"/> before it
    /// uses the library; Mono takes the folder from XDG_CONFIG_HOME (or HOME/.config).
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// the temporary folder that Environment.SpecialFolder.ApplicationData now gives
        /// </summary>
        public static readonly string AppData;

        static TestEnvironment()
        {
            AppData = Path.Combine(Path.GetTempPath(), "QuariVik.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("HOME", AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(AppData, true);
        }
    }
}
