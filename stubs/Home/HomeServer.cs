/*
 * stubs/Home: a plain stand-in for the cloud service and for the lights and sensors it commands,
 * all on this machine. It keeps a small home read from home.json and each device's state, and
 * answers the cloud calls that DeviceProtocol makes over HTTP on 127.0.0.1: the device sign-in
 * (opening the verification address grants it; there are no accounts), SYNC, QUERY and EXECUTE.
 * It plays the devices on the two UDP multicast groups that DeviceTransport uses: it applies each
 * local command from the command group to the devices in its devicesList and sends each changed
 * device's report to the feedback group, on the loopback interface with TTL 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Crestron.SimplSharp.CrestronSockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Home
{
    /// <summary>
    /// Keeps the home's devices, loaded by id from the data file's devices array, and serves both
    /// sides of them: an HTTP loop on a background thread answers the sign-in and fulfillment calls
    /// until Dispose closes the listener, and a UDP receive callback takes local commands. Sign-ins
    /// live in a locked list, and a fulfillment call passes only with a Bearer token that Verify
    /// has set on one of them. EXECUTE intents and local commands both end in Apply. Apply changes
    /// a device under a lock on that device, may start a timer that dims it by 10 every 200 ms, and
    /// then multicasts its report. QueryEntry and Report take the same lock, so each reads a whole
    /// change. Start opens the listener and both groups, while Dispose closes only the HTTP side.
    /// </summary>
    public class HomeDevice
    {
        public string id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string nickname { get; set; }
        public JObject transitionRange { get; set; }
        public JObject colorTemperatureRange { get; set; }
        public bool on { get; set; }
        public int intensity { get; set; }
        public string mode { get; set; }
        public int[] color { get; set; }
        public int temperature { get; set; }
        public int transition { get; set; }
        public bool motion { get; set; }

        internal Timer Ramp;
    }

    public class HomeServer : IDisposable
    {
        private const string CommandGroup = "224.3.156.190";
        private const string FeedbackGroup = "224.3.156.191";
        private const int GroupPort = 1234;
        private const int RampStep = 10;
        private const int RampMs = 200;

        private class SignIn
        {
            public string DeviceCode;
            public string UserCode;
            public DateTime Expires;
            public string Token;
        }

        public Dictionary<string, HomeDevice> Devices { get; } = new Dictionary<string, HomeDevice>();

        private readonly HttpListener _http = new HttpListener();
        private readonly string _base;
        private readonly int _expiresIn;
        private readonly int _interval;
        private readonly List<SignIn> _signIns = new List<SignIn>();
        private readonly UDPServer _commands = new UDPServer(CommandGroup, GroupPort, 2048);
        private readonly UDPServer _reports = new UDPServer(FeedbackGroup, GroupPort, 2048);

        /// <summary>
        /// expiresIn and interval are the sign-in's lifetime and poll interval, in seconds.
        /// </summary>
        public HomeServer(string dataFile, int httpPort, int expiresIn, int interval)
        {
            foreach (var device in JObject.Parse(File.ReadAllText(dataFile))["devices"].ToObject<List<HomeDevice>>())
            {
                Devices[device.id] = device;
            }
            _base = string.Format("http://127.0.0.1:{0}", httpPort);
            _http.Prefixes.Add(_base + "/");
            _expiresIn = expiresIn;
            _interval = interval;
        }

        public void Start()
        {
            _http.Start();
            new Thread(Serve) { IsBackground = true, Name = "Home HTTP" }.Start();
            _reports.EnableUDPServer();
            _commands.EnableUDPServer();
            _commands.ReceiveDataAsync(OnCommand);
            Console.WriteLine("Home: cloud on {0}, {1} devices", _base, Devices.Count);
        }

        public void Dispose()
        {
            _http.Close();
        }

        /// <summary>The motion sensor sees motion start or end, and reports it.</summary>
        public void SetMotion(string id, bool on)
        {
            var device = Devices[id];
            lock (device) device.motion = on;
            Report(device);
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _http.GetContext(); }
                catch (Exception) { return; }

                int code;
                string answer;
                try
                {
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    Console.WriteLine("Home: {0} {1} {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery, body);
                    code = Answer(context.Request, body, out answer);
                }
                catch (Exception e)
                {
                    code = 400;
                    answer = JsonConvert.SerializeObject(new { error = "invalid_request", error_description = e.Message });
                }

                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private int Answer(HttpListenerRequest request, string body, out string answer)
        {
            switch (request.Url.AbsolutePath)
            {
                case "/oauth/device/code":
                    return DeviceCode(out answer);
                case "/device":
                    return Verify(request.QueryString["user_code"], out answer);
                case "/oauth/token":
                    return Token((string)JObject.Parse(body)["device_code"], out answer);
                case "/fulfillment":
                    return Fulfillment(request.Headers["Authorization"], JObject.Parse(body), out answer);
                default:
                    answer = JsonConvert.SerializeObject(new { error = "not_found" });
                    return 404;
            }
        }

        private int DeviceCode(out string answer)
        {
            var signIn = new SignIn
            {
                DeviceCode = Guid.NewGuid().ToString("N"),
                UserCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(),
                Expires = DateTime.UtcNow.AddSeconds(_expiresIn)
            };
            lock (_signIns) _signIns.Add(signIn);
            answer = JsonConvert.SerializeObject(new
            {
                device_code = signIn.DeviceCode,
                user_code = signIn.UserCode,
                verification_uri = _base + "/device",
                verification_uri_complete = _base + "/device?user_code=" + signIn.UserCode,
                expires_in = _expiresIn,
                interval = _interval
            });
            return 200;
        }

        /// <summary>Opening the verification address with a live user code grants its sign-in.</summary>
        private int Verify(string userCode, out string answer)
        {
            SignIn signIn;
            lock (_signIns) signIn = _signIns.FirstOrDefault(s => s.UserCode == userCode && s.Expires > DateTime.UtcNow);
            if (signIn == null)
            {
                answer = JsonConvert.SerializeObject(new { error = "unknown or expired user_code" });
                return 404;
            }
            signIn.Token = signIn.Token ?? Guid.NewGuid().ToString("N");
            answer = JsonConvert.SerializeObject(new { granted = true });
            return 200;
        }

        /// <summary>
        /// Ignores the poll interval that DeviceCode announces: a client polling faster gets
        /// authorization_pending, not the slow_down error that a device-grant server may answer. A
        /// granted sign-in also keeps giving out its token, even after its expiry.
        /// </summary>
        private int Token(string deviceCode, out string answer)
        {
            SignIn signIn;
            lock (_signIns) signIn = _signIns.FirstOrDefault(s => s.DeviceCode == deviceCode);
            string error = null;
            if (signIn == null) error = "invalid_grant";
            else if (signIn.Token == null) error = signIn.Expires > DateTime.UtcNow ? "authorization_pending" : "expired_token";

            if (error != null)
            {
                answer = JsonConvert.SerializeObject(new { error });
                return 400;
            }
            answer = JsonConvert.SerializeObject(new { access_token = signIn.Token, token_type = "Bearer", expires_in = 3600 });
            return 200;
        }

        /// <summary>
        /// The token's age is never checked here. A token handed out with expires_in 3600 keeps
        /// passing for as long as the process runs, where an OAuth server would refuse it with
        /// invalid_token once it had expired.
        /// </summary>
        private int Fulfillment(string authorization, JObject request, out string answer)
        {
            bool granted;
            lock (_signIns) granted = _signIns.Any(s => s.Token != null && "Bearer " + s.Token == authorization);
            if (!granted)
            {
                answer = JsonConvert.SerializeObject(new { error = "invalid_token" });
                return 401;
            }

            var input = request["inputs"][0];
            object payload;
            switch ((string)input["intent"])
            {
                case "action.devices.SYNC":
                    payload = new { agentUserId = "home", devices = Devices.Values.Select(SyncEntry).ToList() };
                    break;
                case "action.devices.QUERY":
                    payload = new { devices = input["payload"]["devices"].ToDictionary(d => (string)d["id"], d => QueryEntry(Devices[(string)d["id"]])) };
                    break;
                case "action.devices.EXECUTE":
                    payload = new { commands = input["payload"]["commands"].Select(Execute).ToList() };
                    break;
                default:
                    answer = JsonConvert.SerializeObject(new { error = "unknown intent" });
                    return 400;
            }
            answer = JsonConvert.SerializeObject(new { requestId = (string)request["requestId"], payload });
            return 200;
        }

        private static object SyncEntry(HomeDevice device)
        {
            return new
            {
                device.id,
                type = device.type,
                name = new { device.name, nicknames = device.nickname == null ? new string[0] : new[] { device.nickname } },
                attributes = new { device.colorTemperatureRange, device.transitionRange }
            };
        }

        private static object QueryEntry(HomeDevice device)
        {
            lock (device)
            {
                return new
                {
                    online = true,
                    device.on,
                    brightness = device.intensity,
                    color = device.color == null ? null : device.mode == "temperature"
                        ? (object)new { temperatureK = device.temperature }
                        : new { spectrumRgb = (device.color[0] << 16) | (device.color[1] << 8) | device.color[2] }
                };
            }
        }

        /// <summary>
        /// An EXECUTE command becomes the same led change that a local command makes.
        /// </summary>
        private object Execute(JToken command)
        {
            var ids = command["devices"].Select(d => (string)d["id"]).ToList();
            foreach (var execution in command["execution"])
            {
                var parameters = (JObject)execution["params"];
                var led = new JObject();
                if (parameters["on"] != null) led["on"] = parameters["on"];
                if (parameters["brightness"] != null) led["intensity"] = parameters["brightness"];
                var rgb = parameters["color"]?["spectrumRGB"];
                if (rgb != null && rgb.Type == JTokenType.Integer)
                {
                    var value = (int)rgb;
                    led["mode"] = "rgb";
                    led["color"] = new JArray((value >> 16) & 0xFF, (value >> 8) & 0xFF, value & 0xFF);
                }
                if (parameters["temperature"] != null && parameters["temperature"].Type == JTokenType.Integer)
                {
                    led["mode"] = "temperature";
                    led["temperature"] = parameters["temperature"];
                }
                foreach (var id in ids) Apply(Devices[id], led);
            }
            return new { ids, status = "SUCCESS" };
        }

        private void OnCommand(UDPServer server, int length)
        {
            var text = Encoding.UTF8.GetString(server.IncomingDataBuffer, 0, length);
            try
            {
                var command = JObject.Parse(text);
                Console.WriteLine("Home: command {0}", text);
                foreach (var entry in command["devicesList"])
                {
                    HomeDevice device;
                    if (Devices.TryGetValue((string)entry["mac"], out device)) Apply(device, (JObject)command["led"]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Home: not a command: {0} ({1})", text, e.Message);
            }
            server.ReceiveDataAsync(OnCommand);
        }

        /// <summary>
        /// Applies a led change (on, intensity, transition, mode, colour, temperature, dim) to a
        /// light, then sends its report. Intensity stays within 0 to 100; "up" and "down" ramp it
        /// until "stop" or the end of that range.
        /// </summary>
        private void Apply(HomeDevice device, JObject led)
        {
            lock (device)
            {
                if (led["on"] != null) device.on = (bool)led["on"];
                if (led["intensity"] != null) device.intensity = Math.Clamp((int)led["intensity"], 0, 100);
                if (led["transition"] != null) device.transition = (int)led["transition"];
                if (led["mode"] != null) device.mode = (string)led["mode"];
                if (led["color"] is JArray color) device.color = color.ToObject<int[]>();
                if (led["temperature"] != null) device.temperature = (int)led["temperature"];

                var dim = (string)led["dim"];
                if (dim != null)
                {
                    device.Ramp?.Dispose();
                    device.Ramp = null;
                    if (dim == "up" || dim == "down")
                    {
                        var step = dim == "up" ? RampStep : -RampStep;
                        Timer ramp = null;
                        ramp = new Timer(_ => RampStepOf(device, step, ramp), null, Timeout.Infinite, Timeout.Infinite);
                        device.Ramp = ramp;
                        ramp.Change(RampMs, RampMs);
                    }
                }
            }
            Report(device);
        }

        /// <summary>A step of a ramp that has since been stopped or replaced does nothing.</summary>
        private void RampStepOf(HomeDevice device, int step, Timer ramp)
        {
            lock (device)
            {
                if (device.Ramp != ramp) return;
                device.intensity = Math.Clamp(device.intensity + step, 0, 100);
                device.on = device.intensity > 0;
                if (device.intensity == 0 || device.intensity == 100)
                {
                    device.Ramp?.Dispose();
                    device.Ramp = null;
                }
            }
            Report(device);
        }

        /// <summary>
        /// A plain light reports LedJson, a colour light its led settings, a sensor its motion.
        /// </summary>
        private void Report(HomeDevice device)
        {
            object report;
            var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            lock (device)
            {
                switch (device.type)
                {
                    case "pir":
                        report = new { deviceId = device.id, pir = new { on = device.motion }, timeout = 30, timestamp };
                        break;
                    case "rgb":
                        report = new { deviceId = device.id, led = new { device.on, device.intensity, device.mode, device.color, device.temperature }, timestamp };
                        break;
                    default:
                        report = new { deviceId = device.id, led = new { on = new[] { device.on }, intensity = new[] { device.intensity } }, timestamp };
                        break;
                }
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(report));
            _reports.SendData(bytes, bytes.Length);
        }
    }
}
