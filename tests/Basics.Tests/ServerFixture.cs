using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Configuration;
using Xunit;

namespace Basics.Tests
{
    /// <summary>
    /// Each test class marked with this collection name shares one ServerFixture, which xUnit
    /// creates before the first of them runs and disposes after the last.
    /// </summary>
    [CollectionDefinition("Online")]
    public class OnlineCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// Runs the stand-in server (stubs/BasicsServer) under mono for the tests of the "Online" collection, on the port
    /// of the client endpoints of app.config, with a fresh data folder that the tests fill.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private Process _process;

        public ServerFixture()
        {
            var clients = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            // First throws when the client section has no endpoints, and only the first endpoint's
            // address is used.
            Uri address = clients.Endpoints.Cast<ChannelEndpointElement>().First().Address;
            Port = address.Port;
            BaseUrl = address.GetLeftPart(UriPartial.Authority);
            DataFolder = Path.Combine(Path.GetTempPath(), "BasicsServer-" + Port);
            if (Directory.Exists(DataFolder))
            {
                // Removes files left by an earlier run, so each collection starts from an empty
                // folder.
                Directory.Delete(DataFolder, true);
            }
            Directory.CreateDirectory(DataFolder);

            AppHost.Start();
            Start();
        }

        public int Port { get; }
        public string BaseUrl { get; }
        public string DataFolder { get; }

        private static string ServerPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BasicsServer.exe");

        public string DataFile(string name)
        {
            return Path.Combine(DataFolder, name);
        }

        public void Write(string name, string text)
        {
            File.WriteAllText(DataFile(name), text);
        }

        public void Start()
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", ServerPath, Port, DataFolder))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            _process = Process.Start(start);
            // Blocks until the server prints its first line; a null line means the output closed
            // before any line was written.
            string line = _process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("BasicsServer listening"))
            {
                throw new InvalidOperationException("The stand-in server did not start on port " + Port + ": " + line);
            }
        }

        /// <summary>Stops the server: it ends when its standard input closes.</summary>
        public void Stop()
        {
            _process.StandardInput.Close();
            // Gives the server ten seconds to exit on its own before killing it.
            if (!_process.WaitForExit(10000))
            {
                _process.Kill();
            }
            _process.Dispose();
            _process = null;
        }

        public void Dispose()
        {
            if (_process != null)
            {
                Stop();
            }
        }
    }
}
