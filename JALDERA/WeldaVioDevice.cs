/*
 * Connects the controller program to the device protocol layer. Inititialize builds a shared log,
 * transport and protocol, attaches this object to their updates and starts polling. After that,
 * the public methods turn program requests into local or cloud commands. Level and colour requests
 * pass through CTimers, so a burst of changes sends one command. Updates from the protocol are
 * passed on through static events, and motion reports are filtered so that only changes are
 * raised. Inititialize must run before any other method, because the others use the static
 * protocol and log it creates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Crestron.SimplSharp;

namespace JALDERA
{
    public class WeldaVioDevice
    {
        /// <summary>
        /// This field is static, so one value serves every instance. It picks the local command
        /// path in the methods below and is also passed to the protocol.
        /// </summary>
        private static bool _localControl = true;

        // Declare the Authorization delegate and event
        public delegate void SimplAuthEventHandler(AuthEventArgs args);
        /// <summary>
        /// The events are static and their delegates take only the args, so a subscriber hears
        /// updates relayed by any instance of this class.
        /// </summary>
        public static event SimplAuthEventHandler AuthEvent;


        // Declare the Sync delegate and event
        public delegate void SimplSyncEventHandler(SyncEventArgs args);
        public static event SimplSyncEventHandler SyncEvent;

        // Declare the Query delegate and event
        public delegate void SimplQueryEventHandler(QueryEventArgs args);
        public static event SimplQueryEventHandler QueryEvent;

        public delegate void SimplLocalReadyEventHandler(LocalReadyEventArgs args);
        public static event SimplLocalReadyEventHandler LocalReady;

        public delegate void SimplPirEventHandler(PirEventArgs args);
        public static event SimplPirEventHandler PirEvent;

        public delegate void SimplLedEventHandler(LedEventArgs args);
        public static event SimplLedEventHandler LedEvent;

        public delegate void SimplRGBLedEventHandler(RGBLedEventArgs args);
        public static event SimplRGBLedEventHandler RGBLedEvent;

        public delegate void SimpTemperatureLedEventHandler(TemperatureLedEventArgs args);
        public static event SimpTemperatureLedEventHandler TemperatureLedEvent;

        /// <summary>
        /// Holds the last motion state reported for each device ID; OnPirUpdate compares against it
        /// to drop repeats. It is per instance, unlike the static events.
        /// </summary>
        private readonly Dictionary<string, ushort> _pirStates = new Dictionary<string, ushort>();
        private readonly Dictionary<string, ushort> _ledStates = new Dictionary<string, ushort>();

        /// <summary>
        /// The transport and protocol are static, so a later Inititialize on any instance replaces
        /// the ones used by all instances.
        /// </summary>
        private static DeviceTransport _transport;
        private static DeviceProtocol _protocol;

        /// <summary>
        /// Poll interval in milliseconds, never below 10000 once Inititialize has run.
        /// </summary>
        private int _pollRate;

        /// <summary>
        /// Last level requested for each device id; SetLevel drops a request equal to it.
        /// </summary>
        private readonly Dictionary<string, ushort> _currentLevels = new Dictionary<string, ushort>();

        /// <summary>
        /// Payload given to the level timer, so that UpdateLevel receives the id, level and
        /// transition captured when the request was made.
        /// </summary>
        public class levelData
        {
            public string id;
            public ushort level;
            public ushort transition;
        }

        private CTimer _colorTimer;
        private string _colorDeviceId;
        /// <summary>
        /// Pending colour channel values waiting for the colour timer; null means the channel has
        /// not been set since the last send.
        /// </summary>
        private ushort? _redLevel, _greenLevel, _blueLevel, _transition;

        private static Log _log;


        public void Inititialize(ushort pollRate, ushort logToFile, ushort logToConsole)
        {
            _localControl = true;
            // pollRate arrives in units of 100 ms. For example, 50 gives 5000 ms, which is raised
            // to the 10000 ms floor, while 300 gives 30000 ms and is logged as 30s. The ushort
            // times 100 always fits in an int.
            _pollRate = pollRate * 100;
            if (_pollRate < 10000)
            {
                _pollRate = 10000;
            }
            _log = new Log(logToFile == 1, logToConsole == 1);

            _transport = new DeviceTransport(_log);
            // Transport readiness goes straight to OnLocalReady and from there to the program's
            // LocalReady event.
            _transport.LocalReady += OnLocalReady;

            if (_localControl)
            {
                _transport.EnableUDP();
            }

            // The protocol is given the transport, so the transport has to be created, and UDP
            // enabled, before this line.
            _protocol = new DeviceProtocol(_log, _transport, _localControl);
            _log.Notice("Device Init - poll time set to {0}s", _pollRate / 1000);

            _protocol.AuthUpdate += OnAuthUpdate;
            _protocol.SyncUpdate += OnSyncUpdate;
            DeviceProtocol.QueryUpdate += OnQueryUpdate;
            DeviceProtocol.PirUpdate += OnPirUpdate;
            DeviceProtocol.LedUpdate += OnLedUpdate;
            DeviceProtocol.RGBLedUpdate += OnRGBLedUpdate;
            DeviceProtocol.TemperatureLedUpdate += OnTemperatureLedUpdate;
            // Init is called only after every handler is attached, so the first auth, sync and
            // state updates reach the program.
            _protocol.Init(_pollRate);
        }

        public void Disable()
        {
            // Returns without doing anything if Inititialize never ran.
            if (_protocol == null || _transport == null)
            {
                return;
            }

            // Tells the program that local comms are down before the protocol is shut down. Any
            // exception is logged instead of reaching the caller.
            try
            {
                // Disconnect local comms is starting
                OnLocalReady(new LocalReadyEventArgs(false));

                _protocol.Disable();

                _protocol.AuthUpdate -= OnAuthUpdate;

                _protocol.SyncUpdate -= OnSyncUpdate;

                DeviceProtocol.QueryUpdate -= OnQueryUpdate;
                DeviceProtocol.PirUpdate -= OnPirUpdate;
                DeviceProtocol.LedUpdate -= OnLedUpdate;
                DeviceProtocol.RGBLedUpdate -= OnRGBLedUpdate;
                DeviceProtocol.TemperatureLedUpdate -= OnTemperatureLedUpdate;
            }
            catch (Exception e)
            {
                _log.Exception(e, false, "DISABLE");
            }
        }

        public void StartAuth()
        {
            // Asks the protocol for a token, then reports local comms as not ready while
            // authorisation goes on.
            _protocol.GetToken();

            // Connecting local comms has started
            OnLocalReady(new LocalReadyEventArgs(false));
        }

        public void SetPower(string id, ushort state, ushort transition)
        {
            _log.Notice("Setting Power for {0} to {1}", id, state);
            _currentLevels[id] = (ushort)(state == 1 ? 100 : 0);

            if (_localControl)
            {
                // A state of 1 turns the light on at level 100; any other value, such as 2, turns
                // it off at level 0.
                _protocol.ExecuteLocalLedCommand(id, (state == 1), (ushort)(state == 1 ? 100 : 0), transition);
            }
            else
            {
                _protocol.ExecuteCommand(id, state == 1);
            }
        }

        /// <summary>
        /// The dim methods always use the local command path, whatever _localControl holds.
        /// </summary>
        public void DimUp (string id, ushort transition){
            _log.Notice ("DIM_UP: id: {0}, transition: {1}", id, transition);
            _currentLevels.Remove(id);
            _protocol.ExecuteLocalLedCommand(id, "up", transition);
        }
        
        public void DimDown (string id, ushort transition){
            _log.Notice ("DIM_DOWN: id: {0}, transition: {1}", id, transition);
            _currentLevels.Remove(id);
            _protocol.ExecuteLocalLedCommand(id, "down", transition);
        }
        
        /// <summary>
        /// Stop ends a ramp started by DimUp or DimDown.
        /// </summary>
        public void DimStop (string id){
            _log.Notice ("DIM_STOP: id: {0}", id);
            _protocol.ExecuteLocalLedCommand(id, "stop");
        }

        /// <summary>
        /// Timers used by SetLevel, one per device id; each call replaces its device's timer.
        /// </summary>
        private readonly Dictionary<string, CTimer> _levelTimers = new Dictionary<string, CTimer>();
        public void SetLevel(string id, ushort level, ushort transition)
        {
            if (_currentLevels.TryGetValue(id, out var current) && current == level) return;
            _log.Debug("Level changed from {0} to {1}", current, level);
            _currentLevels[id] = level;

            levelData _values = new levelData
            {
                id = id,
                level = level,
                transition = transition
            };

            if (!_levelTimers.TryGetValue(id, out var levelTimer))
            {
                _log.Warn("Level Timer is null, creeating new timer");
                // On a device's first call there is no timer yet, so one is created to fire in 300 ms.
                _levelTimers[id] = new CTimer(UpdateLevel, _values, 300);
                return;
            }

            // Each later call for the device throws away its pending timer and starts a new 300 ms
            // one, so only the last level of a burst is sent. For example, calls for 40, 45 and 50
            // made 100 ms apart send only 50, 300 ms after the last call.
            _log.Debug("Resetting level timer");
            levelTimer.Stop();
            levelTimer.Dispose();

            _levelTimers[id] = new CTimer(UpdateLevel, _values, 300);
        }

        /// <summary>
        /// Timer callback for SetLevel. Exceptions are logged with the UPDATE_LEVEL_ERR tag instead
        /// of escaping the callback.
        /// </summary>
        private void UpdateLevel(object values)
        {
            _log.Debug("UPADTE_LEVELS: local: {0}", _localControl);

            try
            {
                _log.Debug("Update level ({0})", values.ToString());

                levelData _values = (levelData)values;
                _log.Notice("Update level for {0} to {1} (transition: {2})", _values.id, _values.level, _values.transition);

                // A level of 0 is sent as an off command at level 0; any other level is sent as an
                // on command carrying that level.
                if (_values.level == 0)
                {
                    if (_localControl)
                    {
                        _protocol.ExecuteLocalLedCommand(_values.id, false, 0, _values.transition);
                    }
                    else
                    {
                        _protocol.ExecuteCommand(_values.id, false);
                    }
                }
                else
                {
                    if (_localControl)
                    {
                        _protocol.ExecuteLocalLedCommand(_values.id, (_values.level != 0), null, _values.level, _values.transition);
                    }
                    else
                    {
                        _protocol.ExecuteCommand(_values.id, (_values.level != 0), _values.level);
                    }
                }
            }
            catch (Exception e)
            {
                _log.Exception(e, true, "UPDATE_LEVEL_ERR");
            }
        }

        /// <summary>
        /// Each call sets one colour channel, and the colour timer merges calls made within 100 ms
        /// of each other into one RGB command. It and the timer's UpdateColor run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SetColor(string deviceId, string color, ushort transition, ushort level)
        {
            // Stops a pending send while the channel is updated; it is started again below.
            if (_colorTimer != null)
            {
                // Stop the timer
                _colorTimer.Stop();
                // A batch pending for another device goes out to it before this one starts.
                if (_colorDeviceId != deviceId) UpdateColor(_colorDeviceId);
            }

            // Colour names are matched without regard to case. A name other than red, green or
            // blue is logged and the method returns without restarting the timer.
            switch (color.ToLower())
            {
                case "red":
                    _redLevel = level;
                    break;
                case "green":
                    _greenLevel = level;
                    break;
                case "blue":
                    _blueLevel = level;
                    break;
                default:
                    _log.Warn("Invalid color specified: {0}", color);
                    return;
            }

            _transition = transition;

            // Creates the timer when none is pending; otherwise Reset restarts the 100 ms wait.
            // For example, red and then green set 50 ms apart go out as one command 100 ms after
            // the green call.
            if (_colorTimer == null)
            {
                _log.Debug("Creating new color timer");
                _colorTimer = new CTimer(UpdateColor, deviceId, 100);
                _colorDeviceId = deviceId;
                return;
            }

            _log.Debug("Resetting color timer");
            _colorTimer.Reset(100);
        }

        /// <summary>
        /// Sends the channels set since the last send, with unset ones passed as null. It then
        /// clears the channels and the timer, so the next SetColor starts a new batch. A late
        /// firing whose batch has already gone out, or was sent for another device, sends nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void UpdateColor(object deviceId)
        {
            if (_colorTimer == null || (string)deviceId != _colorDeviceId) return;
            _colorTimer.Stop();

            _log.Debug("UPADTE_COLOR: red: {0}, green: {1}, blue: {2}", _redLevel, _greenLevel, _blueLevel);

            if (_localControl)
            {
                _protocol.ExecuteLocalRGBLedCommand((string)deviceId, _redLevel, _greenLevel, _blueLevel, _transition);
            }
            else
            {
                _protocol.ExecuteRGBLedCommand((string)deviceId, _redLevel, _greenLevel, _blueLevel);
            }

            _redLevel = _greenLevel = _blueLevel = null;

            _colorTimer = null;
        }

        public void SetTemperature(string deviceId, ushort temperature)
        {
            _log.Notice("Setting temperature for {0} to {1}", deviceId, temperature);
            if (_localControl)
            {
                // The temperature value is passed through unchanged on either path.
                _protocol.ExecuteLocalTempLedCommand(deviceId, temperature);
            }
            else
            {
                _protocol.ExecuteTempLedCommand(deviceId, temperature);
            }
        }

        public void QueryDevice(string id)
        {
            _log.Notice("Querying device {0}", id);
            _protocol.QueryCommand(id);
        }

        public void OnAuthUpdate(object sender, AuthEventArgs args)
        {
            _log.Notice("AUTH_UPDATE: {0}, {1}", args.url, args.code);
            // Builds a new AuthEventArgs from url, code and status instead of passing on the
            // received object.
            AuthEvent?.Invoke(new AuthEventArgs(args.url, args.code, args.status));
        }

        public void OnSyncUpdate(object sender, SyncEventArgs args)
        {
            // If a subscriber throws, the exception is logged here instead of spreading back into
            // the protocol that raised the update.
            try
            {
                _log.Notice("SYNC_UPDATE: {0}, {1}", args.ID, args.Name);
                SyncEvent?.Invoke(args);
            }
            catch (Exception e)
            {
                _log.Exception(e, true, "ON_SYNC_UPDATE_ERR");
            }
        }

        public void OnQueryUpdate(object sender, QueryEventArgs args)
        {
            _log.Trace("QUERY_UPDATE: {0}, {1}", args.id, args.level);
            QueryEvent?.Invoke(args);
        }

        public void OnLocalReady(LocalReadyEventArgs args)
        {
            _log.Trace("LOCAL STATE: {0}", args.Ready);
            LocalReady?.Invoke(args);
        }

        public void OnPirUpdate(PirEventArgs args)
        {
            _log.Debug("PIR_UPDATE: {0}, {1}", args.ID, args.On);
            _log.Debug("PIR_STATE: {0}", _pirStates.Dump());

            // Only changes are raised. The first report for an ID always passes, and a report
            // equal to the stored state returns without raising.
            if (_pirStates.ContainsKey(args.ID))
            {
                _log.Debug("PIR_STATE: {0}", _pirStates[args.ID]);
                if (_pirStates[args.ID] == args.On)
                {
                    return;
                }

                _pirStates[args.ID] = args.On;
            }
            else
            {
                _pirStates[args.ID] = args.On;
            }

            _log.Debug("PIR_UPDATE: {0}, {1}", args.ID, args.On);
            PirEvent?.Invoke(args);
        }

        /// <summary>
        /// Level reports are forwarded every time, without the change filter used for motion.
        /// </summary>
        public void OnLedUpdate(LedEventArgs args)
        {
            _log.Debug("LED_UPDATE: {0}, {1}", args.ID, args.Level);
            LedEvent?.Invoke(args);
        }

        /// <summary>
        /// RGB and temperature updates are also forwarded without filtering.
        /// </summary>
        private void OnRGBLedUpdate(RGBLedEventArgs args)
        {
            _log.Debug("RGBLED_UPDATE: {0}, {1}", args.ID, args.Level);
            RGBLedEvent?.Invoke(args);
        }

        private void OnTemperatureLedUpdate(TemperatureLedEventArgs args)
        {
            _log.Debug("RGBLED_UPDATE: {0}, {1}", args.ID, args.Level);
            TemperatureLedEvent?.Invoke(args);
        }

    }
}
