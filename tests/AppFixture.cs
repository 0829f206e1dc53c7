using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Android;
using Plugin.Connectivity.Abstractions;
using Xunit;

namespace Belvitra.Tests
{
    /// <summary>
    /// The app as a user runs it: the OASA stand-in on a free port as the proxy, HOME in a new
    /// folder, and the launcher's host with the app. One app a process, so every test shares it.
    /// </summary>
    public class AppFixture : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        readonly Microsoft.AspNetCore.Builder.WebApplication server;
        public readonly Host Host;
        public readonly string FirstScreen;

        public AppFixture()
        {
            var home = Directory.CreateTempSubdirectory("belvitra").FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            Console.SetOut(TextWriter.Synchronized(output));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = OasaServer.Create(port);
            server.StartAsync().Wait();
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{port}");
            Host = new Host(typeof(Belvitra.Droid.App).Assembly, Console.Out);
            FirstScreen = Host.Start();
        }

        public static string Personal(string file) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), file);

        /// <summary>
        /// Runs typed commands; returns what was printed meanwhile, the last screen included.
        /// </summary>
        public string Run(params string[] commands)
        {
            lock (output) output.GetStringBuilder().Clear();
            foreach (var command in commands)
                Console.WriteLine(Host.Do(command));
            lock (output) return output.ToString();
        }

        /// <summary>
        /// How many requests the OASA stand-in logged in the output with the query in them.
        /// </summary>
        public static int Requests(string output, string query) => output.Split('\n').Count(l => l.StartsWith("oasa:") && l.Contains(query));

        public void Dispose() => server.StopAsync().Wait();
    }

    public class Network : IConnectivity
    {
        public bool IsConnected { get; set; }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
