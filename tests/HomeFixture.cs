/*
 * Runs stubs/Home inside the test run, points the library at it, and records every event that
 * WeldaVioDevice raises, so a test can wait for the one it expects. The library's statics are
 * shared, so every test runs in the one collection, one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Example;
using Home;
using JALDERA;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    [CollectionDefinition("home")]
    public class HomeCollection : ICollectionFixture<HomeFixture> { }

    public class HomeFixture : IDisposable
    {
        public const int Port = 18480;
        public const string Hall = "a4:cf:12:3e:01:01";
        public const string HallWall = "a4:cf:12:3e:01:02";
        public const string Lounge = "a4:cf:12:3e:02:01";
        public const string HallPir = "a4:cf:12:3e:03:01";

        public HomeServer Home { get; }
        public WeldaVioDevice Device { get; } = new WeldaVioDevice();
        public string Storage { get; } = Path.Combine(Path.GetTempPath(), "jaldera-tests-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter _console = new StringWriter();
        private readonly TextWriter _output;

        private readonly List<object> _events = new List<object>();
        private Host _program;

        /// <summary>
        /// The example's program, started and enabled once for the run: its modules stay subscribed
        /// to the library's static events. Its gateway is ready a second after the start.
        /// </summary>
        public Host Program
        {
            get
            {
                if (_program != null) return _program;
                _program = new Host(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "program.txt")), System.Console.WriteLine);
                _program.Start();
                Thread.Sleep(1500);

                // The first sync makes each load wait up to 20 s before its first query.
                KeepGrantedToken();
                var mark = Mark();
                _program.Input("gateway ENABLE 1");
                WaitFor<AuthEventArgs>(mark, a => a.status == 2, 120);
                return _program;
            }
        }

        public HomeFixture()
        {
            Environment.SetEnvironmentVariable("JALDERA_CLOUD_URL", "http://127.0.0.1:" + Port);
            Environment.SetEnvironmentVariable("CRESTRON_STORAGE_DIR", Storage);
            _output = TextWriter.Synchronized(_console);
            System.Console.SetOut(_output);

            // A sign-in lives 3 s and is polled every second, so the expiry is seen quickly.
            Home = new HomeServer(Path.Combine(AppContext.BaseDirectory, "home.json"), Port, 3, 1);
            Home.Start();

            WeldaVioDevice.AuthEvent += Record;
            WeldaVioDevice.SyncEvent += Record;
            WeldaVioDevice.QueryEvent += Record;
            WeldaVioDevice.LocalReady += Record;
            WeldaVioDevice.PirEvent += Record;
            WeldaVioDevice.LedEvent += Record;
            WeldaVioDevice.RGBLedEvent += Record;
            WeldaVioDevice.TemperatureLedEvent += Record;
        }

        /// <summary>
        /// Disables the example's gateway, if it runs, so that only the test's own protocol hears
        /// the devices' reports.
        /// </summary>
        public void DisableProgram()
        {
            if (_program == null || _program.Value("gateway", "ENABLED") != "1") return;
            var mark = Mark();
            _program.Input("gateway ENABLE 0");
            WaitFor<LocalReadyEventArgs>(mark, r => r.Ready == 0);
            Thread.Sleep(200);
        }

        private void Record(object args)
        {
            lock (_events)
            {
                _events.Add(args);
                Monitor.PulseAll(_events);
            }
        }

        /// <summary>All that the run printed so far: the library's log, traces, stubs/Home's lines.</summary>
        public string Log()
        {
            lock (_output) return _console.ToString();
        }

        /// <summary>How many local commands for a device stubs/Home received since a point in the log.</summary>
        public int Commands(int logMark, string id)
        {
            return Log().Substring(logMark).Split('\n').Count(l => l.StartsWith("Home: command") && l.Contains(id));
        }

        /// <summary>Where the events recorded from now on start.</summary>
        public int Mark()
        {
            lock (_events) return _events.Count;
        }

        /// <summary>The first event of type T since mark that matches, waiting up to seconds for it.</summary>
        public T WaitFor<T>(int mark, Func<T, bool> match, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            lock (_events)
            {
                while (true)
                {
                    var found = _events.Skip(mark).OfType<T>().FirstOrDefault(match);
                    if (found != null) return found;
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) throw new TimeoutException("no " + typeof(T).Name + " came");
                    Monitor.Wait(_events, left);
                }
            }
        }

        public List<T> Since<T>(int mark)
        {
            lock (_events) return _events.Skip(mark).OfType<T>().ToList();
        }

        /// <summary>Forgets the kept sign-in.</summary>
        public void ClearToken()
        {
            if (Directory.Exists(Storage)) Directory.Delete(Storage, true);
        }

        /// <summary>Signs in at the cloud as a user would, and keeps the token as the library does.</summary>
        public void KeepGrantedToken()
        {
            using (var http = new HttpClient())
            {
                var cloud = "http://127.0.0.1:" + Port;
                var code = JObject.Parse(Post(http, cloud + "/oauth/device/code", "{}"));
                http.GetStringAsync((string)code["verification_uri_complete"]).Wait();
                var token = JObject.Parse(Post(http, cloud + "/oauth/token", "{\"device_code\":\"" + code["device_code"] + "\"}"));
                new PersistData(new Log(false, false)).Save("token", (string)token["access_token"]);
            }
        }

        /// <summary>Sends a datagram to a multicast group on the loopback interface, as a device would.</summary>
        public static void SendDatagram(string group, string text)
        {
            using (var udp = new UdpClient())
            {
                udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, System.Net.IPAddress.Loopback.GetAddressBytes());
                udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 0);
                var bytes = Encoding.UTF8.GetBytes(text);
                udp.Send(bytes, bytes.Length, group, 1234);
            }
        }

        private static string Post(HttpClient http, string url, string body)
        {
            return http.PostAsync(url, new StringContent(body)).Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            Home.Dispose();
        }
    }
}
