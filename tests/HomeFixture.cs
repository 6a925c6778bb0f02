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
using System.Threading;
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
        public StringWriter Console { get; } = new StringWriter();

        private readonly List<object> _events = new List<object>();

        public HomeFixture()
        {
            Environment.SetEnvironmentVariable("JALDERA_CLOUD_URL", "http://127.0.0.1:" + Port);
            Environment.SetEnvironmentVariable("CRESTRON_STORAGE_DIR", Storage);
            System.Console.SetOut(TextWriter.Synchronized(Console));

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

        private void Record(object args)
        {
            lock (_events)
            {
                _events.Add(args);
                Monitor.PulseAll(_events);
            }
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
