/*
 * Speaks to the cloud and to the devices over a DeviceTransport. Cloud calls post JsonTemplates'
 * bodies with the stored token as a bearer header, to the base address that the JALDERA_CLOUD_URL
 * setting names (default http://127.0.0.1:8480). GetToken runs the device sign-in that
 * WeldaVioToken models and keeps the token with PersistData; Init syncs with a kept token. Local
 * commands go out as LocalLedControlJSon or LocalRGBLedControlJson, and the devices' reports
 * that come back are raised as motion, light, colour or temperature updates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Crestron.SimplSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JALDERA
{
    public class DeviceProtocol
    {
        private const string TokenKey = "token";

        public event EventHandler<AuthEventArgs> AuthUpdate;
        public event EventHandler<SyncEventArgs> SyncUpdate;

        public static event EventHandler<QueryEventArgs> QueryUpdate;
        public static event Action<PirEventArgs> PirUpdate;
        public static event Action<LedEventArgs> LedUpdate;
        public static event Action<RGBLedEventArgs> RGBLedUpdate;
        public static event Action<TemperatureLedEventArgs> TemperatureLedUpdate;

        private readonly Log _log;
        private readonly DeviceTransport _transport;
        private readonly PersistData _persist;
        private readonly JsonTemplates _templates = new JsonTemplates();
        private readonly string _cloud;
        private int _pollRate;

        /// <summary>
        /// The sign-in in progress, its end, and the timer that polls for its token.
        /// </summary>
        private WeldaVioToken _auth;
        private DateTime _authExpires;
        private CTimer _authTimer;

        /// <summary>
        /// Last led settings each colour light reported, with on and intensity also from the last
        /// query, by device id; a colour command takes what it leaves null from here.
        /// </summary>
        private readonly Dictionary<string, LedSettings> _lastStates = new Dictionary<string, LedSettings>();

        public DeviceProtocol(Log log, DeviceTransport transport, bool localControl)
        {
            _log = log;
            _transport = transport;
            _persist = new PersistData(log);
            var cloud = Environment.GetEnvironmentVariable("JALDERA_CLOUD_URL");
            _cloud = (string.IsNullOrEmpty(cloud) ? "http://127.0.0.1:8480" : cloud).TrimEnd('/');

            if (localControl)
            {
                _transport.LocalRx += OnLocalRx;
            }
        }

        /// <summary>
        /// With a token kept from an earlier sign-in, syncs at once and reports success, or failure
        /// when the cloud refuses the token. Without one, nothing happens until GetToken.
        /// </summary>
        public void Init(int pollRate)
        {
            _pollRate = pollRate;

            if (_persist.Fetch(TokenKey) == null)
            {
                _log.Notice("No token kept - sign-in needed");
                return;
            }

            var synced = Sync();
            AuthUpdate?.Invoke(this, new AuthEventArgs("", "", (ushort)(synced ? 2 : 3)));
        }

        public void Disable()
        {
            StopAuthTimer();
            _transport.LocalRx -= OnLocalRx;
        }

        /// <summary>
        /// Asks the cloud for a device code, shows its address and user code as pending, then polls
        /// for the token every interval seconds.
        /// </summary>
        public void GetToken()
        {
            StopAuthTimer();

            var res = _transport.SendCommand(_cloud + "/oauth/device/code", "{}", null);
            if (res.Code != 200)
            {
                _log.Error("Device code request failed: {0}", res.Code);
                EndAuth(3);
                return;
            }

            _auth = JsonConvert.DeserializeObject<WeldaVioToken>(res.Content);
            _authExpires = DateTime.UtcNow.AddSeconds(_auth.expires_in);
            AuthUpdate?.Invoke(this, new AuthEventArgs(_auth.verification_uri, _auth.user_code, 1));
            _authTimer = new CTimer(PollToken, null, _auth.interval * 1000);
        }

        /// <summary>
        /// A granted token is kept and followed by a sync. A pending answer polls again until
        /// expires_in has passed; a refusal or the expiry ends the sign-in as a failure.
        /// </summary>
        private void PollToken(object state)
        {
            var body = string.Format("{{\"device_code\":\"{0}\"}}", _auth.device_code);
            var res = _transport.SendCommand(_cloud + "/oauth/token", body, null);

            if (res.Code == 200)
            {
                _persist.Save(TokenKey, (string)JObject.Parse(res.Content)["access_token"]);
                EndAuth(2);
                Sync();
                return;
            }

            var error = ReadError(res.Content);
            if (error == "expired_token" || error == "access_denied" || DateTime.UtcNow >= _authExpires)
            {
                _log.Warn("Sign-in ended: {0}", error);
                EndAuth(3);
                return;
            }

            _authTimer.Reset(_auth.interval * 1000);
        }

        private static string ReadError(string content)
        {
            try
            {
                return (string)JObject.Parse(content)["error"];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Shows the sign-in's outcome, then reports the local link ready again by enabling it.
        /// </summary>
        private void EndAuth(ushort status)
        {
            StopAuthTimer();
            AuthUpdate?.Invoke(this, new AuthEventArgs(_auth?.verification_uri ?? "", _auth?.user_code ?? "", status));
            _transport.EnableUDP();
        }

        private void StopAuthTimer()
        {
            if (_authTimer == null) return;
            _authTimer.Stop();
            _authTimer.Dispose();
            _authTimer = null;
        }

        /// <summary>
        /// Raises one SyncUpdate for each device in the SYNC answer; false when the cloud refuses.
        /// </summary>
        private bool Sync()
        {
            var res = Fulfillment(_templates.SyncMessage());
            if (res == null) return false;

            var devices = JObject.Parse(res.Content)["payload"]?["devices"]?.ToObject<List<Device>>() ?? new List<Device>();
            foreach (var device in devices)
            {
                SyncUpdate?.Invoke(this, new SyncEventArgs(device, _pollRate));
            }
            return true;
        }

        public void QueryCommand(string id)
        {
            var res = Fulfillment(_templates.QueryMessage(id));
            if (res == null) return;

            var state = JObject.Parse(res.Content)["payload"]?["devices"]?[id];
            if (state == null)
            {
                _log.Warn("QUERY: no state for {0}", id);
                return;
            }

            var on = (bool?)state["on"] ?? false;
            var brightness = (int?)state["brightness"] ?? 0;
            lock (_lastStates)
            {
                if (!_lastStates.ContainsKey(id)) _lastStates[id] = new LedSettings();
                _lastStates[id].On = on;
                _lastStates[id].Intensity = brightness;
            }
            QueryUpdate?.Invoke(this, new QueryEventArgs(id, (ushort)(on ? brightness : 0)));
        }

        public void ExecuteCommand(string id, bool on)
        {
            Fulfillment(_templates.ExecuteMessage(id, on));
        }

        public void ExecuteCommand(string id, bool on, ushort level)
        {
            Fulfillment(_templates.ExecuteMessage(id, on, level));
        }

        public void ExecuteRGBLedCommand(string id, ushort? red, ushort? green, ushort? blue)
        {
            var color = Color(id, red, green, blue);
            Fulfillment(_templates.ExecuteMessage(id, (color[0] << 16) | (color[1] << 8) | color[2]));
        }

        public void ExecuteTempLedCommand(string id, ushort temperature)
        {
            var execution = new RGBExecution
            {
                command = "action.devices.commands.ColorAbsolute",
                @params = new RGBParams { temperature = temperature }
            };
            var command = new RGBCommand
            {
                devices = new List<RGBDevice> { new RGBDevice { id = id } },
                execution = new List<RGBExecution> { execution }
            };
            var body = new RGBJson
            {
                requestId = Guid.NewGuid().ToString(),
                inputs = new List<RGBInput>
                {
                    new RGBInput { intent = "action.devices.EXECUTE", payload = new RGBPayload { commands = new List<RGBCommand> { command } } }
                }
            };
            Fulfillment(JsonConvert.SerializeObject(body));
        }

        private SendCommandResponse Fulfillment(string body)
        {
            var headers = new Dictionary<string, string> { { "Authorization", "Bearer " + _persist.Fetch(TokenKey) } };
            var res = _transport.SendCommand(_cloud + "/fulfillment", body, headers);
            if (res.Code != 200)
            {
                _log.Warn("Cloud refused the request: {0}", res.Code);
                return null;
            }
            return res;
        }

        public void ExecuteLocalLedCommand(string id, bool on, ushort level, ushort transition)
        {
            ExecuteLocalLedCommand(id, on, null, level, transition);
        }

        public void ExecuteLocalLedCommand(string id, bool on, string dim, ushort level, ushort transition)
        {
            SendLocalLed(id, new LedControl { On = on, Dim = dim, Intensity = level, Transition = transition });
        }

        /// <summary>
        /// Dims "up" or "down" as a ramp, or "stop"s the ramp.
        /// </summary>
        public void ExecuteLocalLedCommand(string id, string dim, ushort transition)
        {
            SendLocalLed(id, new LedControl { Dim = dim, Transition = transition });
        }

        public void ExecuteLocalLedCommand(string id, string dim)
        {
            SendLocalLed(id, new LedControl { Dim = dim });
        }

        private void SendLocalLed(string id, LedControl led)
        {
            var command = new LocalLedControlJSon { Led = led, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            command.DevicesList.Add(new DevicesList { Mac = id });
            SendLocal(command);
        }

        public void ExecuteLocalRGBLedCommand(string id, ushort? red, ushort? green, ushort? blue, ushort? transition)
        {
            SendLocalRGB(id, new LedSettings { Mode = "rgb", Color = Color(id, red, green, blue), Transition = transition });
        }

        public void ExecuteLocalTempLedCommand(string id, ushort temperature)
        {
            SendLocalRGB(id, new LedSettings { Mode = "temperature", Temperature = temperature });
        }

        /// <summary>
        /// A colour or temperature command keeps the light's last known on state and intensity;
        /// a light with none known is turned on full.
        /// </summary>
        private void SendLocalRGB(string id, LedSettings led)
        {
            var last = LastState(id);
            led.On = last?.On ?? true;
            led.Intensity = last?.Intensity ?? 100;

            var command = new LocalRGBLedControlJson { Led = led, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            command.DevicesList.Add(new LedDeviceInfo { Mac = id });
            SendLocal(command);
        }

        private void SendLocal(object command)
        {
            _transport.SendLocalCommand(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command)));
        }

        /// <summary>
        /// The channels given, and the light's last reported value for each channel left null.
        /// </summary>
        private List<int> Color(string id, ushort? red, ushort? green, ushort? blue)
        {
            var color = LastState(id)?.Color;
            return new List<int>
            {
                red ?? (color != null && color.Count > 0 ? color[0] : 0),
                green ?? (color != null && color.Count > 1 ? color[1] : 0),
                blue ?? (color != null && color.Count > 2 ? color[2] : 0)
            };
        }

        private LedSettings LastState(string id)
        {
            LedSettings last;
            lock (_lastStates) _lastStates.TryGetValue(id, out last);
            return last;
        }

        /// <summary>
        /// A report carries pir for a motion sensor, led with lists for a plain light, or led
        /// settings for a colour light; anything else is logged and dropped.
        /// </summary>
        private void OnLocalRx(LocalRxEventArgs args)
        {
            var text = Encoding.UTF8.GetString(args.Data);
            try
            {
                var report = JObject.Parse(text);
                var id = (string)report["deviceId"];
                var led = report["led"] as JObject;

                if (id != null && report["pir"] is JObject)
                {
                    PirUpdate?.Invoke(new PirEventArgs(report.ToObject<PIRJson>()));
                    return;
                }

                if (id != null && led != null && led["on"] is JArray)
                {
                    var state = report.ToObject<LedJson>().led;
                    LedUpdate?.Invoke(new LedEventArgs(id, new LedDevice { on = state.on[0], intensity = state.intensity[0] }));
                    return;
                }

                if (id != null && led != null)
                {
                    var settings = led.ToObject<LedSettings>();
                    lock (_lastStates) _lastStates[id] = settings;
                    if (settings.Mode == "temperature")
                    {
                        TemperatureLedUpdate?.Invoke(new TemperatureLedEventArgs(id, settings));
                        return;
                    }
                    var color = Color(id, null, null, null);
                    RGBLedUpdate?.Invoke(new RGBLedEventArgs(id, new RGBLedDevice { on = settings.On, intensity = settings.Intensity, red = color[0], green = color[1], blue = color[2] }));
                    return;
                }
            }
            catch (Exception e)
            {
                _log.Exception(e, false, "LOCAL_RX: unreadable report from {0}", args.From);
                return;
            }

            _log.Warn("LOCAL_RX: not a report from {0}: {1}", args.From, text);
        }
    }
}
