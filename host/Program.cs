using System;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.Core;
using NationalInstruments.Skyline.FileIngestion.StandIn;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.SystemsManagement.StandIn;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Host
{
    /// <summary>
    /// The start: runs the stand-in services, the service as its host does, and the web server,
    /// until Ctrl+C.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts everything from the settings file given as the only argument, by default
        /// host.json beside the program.
        /// </summary>
        public static int Main(string[] args)
        {
            // A relative path given as the argument is resolved against the current directory,
            // while the default sits beside the program's own files.
            var settingsPath = Path.GetFullPath(args.FirstOrDefault() ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host.json"));
            var settingsFolder = Path.GetDirectoryName(settingsPath);
            var sections = ConfigurationFile.Read(settingsPath);
            var settings = new ServiceSettings(ConfigurationManagerService.GetSection(sections, "Host"));

            // The data file and folder names are taken relative to the settings file's folder, not
            // the working directory.
            using (new SystemsManagementStandIn(Path.Combine(settingsFolder, settings.GetSettingOrDefault("SystemsDataFile", "systems.json"))))
            using (new FileIngestionStandIn(Path.Combine(settingsFolder, settings.GetSettingOrDefault("FileIngestionFolder", "files"))))
            using (var host = ServiceHost.Start(AssetPerformanceManagementService.Name, sections))
            {
                // When the service fails to go live, the web server is never started and the
                // process exits with code 1.
                if (!host.Service.IsLive)
                {
                    Console.Error.WriteLine($"The service did not go live: {host.Service.ConfigurationError}");
                    return 1;
                }

                var port = settings.GetSettingOrDefault("HttpPort", 8080);
                // Split keeps spaces, so "Read, Write" yields "Read" and " Write".
                var privileges = settings.GetSettingOrDefault("Privileges", "Read,Write").Split(',');
                // The timeout setting is in seconds and the web server takes milliseconds, so the
                // default 60 becomes 60000.
                using (new WebServer(port, settings.GetSettingOrDefault("User", "admin"), settings.GetSettingOrDefault("UserId", "1"),
                    privileges, settings.GetSettingOrDefault("RequestTimeoutSeconds", 60) * 1000))
                {
                    Console.CancelKeyPress += (sender, e) =>
                    {
                        // Cancelling the default termination lets Main fall through its using
                        // blocks and dispose everything in order.
                        e.Cancel = true;
                        host.ShutdownEvent.Set();
                    };
                    Console.WriteLine($"Serving http://127.0.0.1:{port}/niapm; Ctrl+C stops.");
                    // Also returns when the service sets the same event it was given.
                    host.ShutdownEvent.WaitOne();
                }
            }

            return 0;
        }
    }
}
