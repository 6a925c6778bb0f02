/*
 * The modules at work, as example/ joins them: typed inputs, the outputs the modules show, and
 * the state the device in stubs/Home reaches.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Example;
using JALDERA;
using Xunit;
using static Tests.HomeFixture;

namespace Tests
{
    [Collection("home")]
    public class ModuleTests
    {
        /// <summary>
        /// This is the same group the stub listens on for local commands. A datagram sent here is
        /// applied by the stub as if the library had sent it, and the stub then reports the change
        /// on the feedback group.
        /// </summary>
        private const string CommandGroup = "224.3.156.190";

        private readonly HomeFixture _home;
        private readonly Host _program;

        public ModuleTests(HomeFixture home)
        {
            _home = home;
            // The fixture starts and enables the example program on first use and keeps it for the
            // whole run. The first test to get here waits for that start-up, which can take up to
            // about two minutes.
            _program = home.Program;
        }

        private void Input(string line)
        {
            // Input returns false when the host does not accept the line, and the line itself
            // becomes the failure message.
            Assert.True(_program.Input(line), line);
        }

        /// <summary>
        /// Sends a 1 then a 0, as a momentary press. This leaves the signal low, so the next Push
        /// is a fresh change from 0 to 1.
        /// </summary>
        private void Push(string instance, string signal)
        {
            Input(instance + " " + signal + " 1");
            Input(instance + " " + signal + " 0");
        }

        private string Value(string instance, string signal)
        {
            // A signal that was never written reads as "0" here, so Until can wait for "0" on it.
            // The direct _program.Value in the last test still shows null for such a signal.
            return _program.Value(instance, signal) ?? "0";
        }

        /// <summary>
        /// The condition is checked before the deadline, so it is always tried at least once. After
        /// that it is polled every 20 ms until it holds or the time runs out, and then the
        /// description is thrown as a TimeoutException.
        /// </summary>
        private static void Until(Func<bool> condition, string what, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException(what);
                Thread.Sleep(20);
            }
        }

        private void Until(string instance, string signal, string value, int seconds = 10)
        {
            Until(() => Value(instance, signal) == value, instance + " " + signal + " = " + value, seconds);
        }

        /// <summary>
        /// Enables the gateway anew with a kept sign-in, and waits until the sync has reached every
        /// module (the first time, each load waits up to 20 s before its first query).
        /// </summary>
        private int Enable()
        {
            // A fresh token is saved to storage before the re-enable, so the library signs in
            // without a user step.
            _home.KeepGrantedToken();
            // The mark is taken before the disable. Only a granted AuthEventArgs from this
            // re-enable counts, and callers can wait on the returned mark for this enable's sync
            // events.
            var mark = _home.Mark();
            Input("gateway ENABLE 0");
            Input("gateway ENABLE 1");
            _home.WaitFor<AuthEventArgs>(mark, a => a.status == 2, 120);
            return mark;
        }

        [Fact]
        public void EnableStartsTheLibraryAndAKeptSignInSyncs()
        {
            var mark = Enable();
            Until("gateway", "ENABLED", "1");
            Until("gateway", "LOCALREADY", "1");
            // Each of the four devices in home.json must bring its own SyncEventArgs after the
            // mark.
            foreach (var id in new[] { Hall, HallWall, Lounge, HallPir })
            {
                _home.WaitFor<SyncEventArgs>(mark, s => s.ID == id);
            }
            Until("hall", "NAME$", "Hall ceiling");
        }

        [Fact]
        public void DisableClearsEnabledTheAuthOutputsAndLocalReady()
        {
            Enable();
            Until("gateway", "LOCALREADY", "1");
            Input("gateway ENABLE 0");
            Until("gateway", "ENABLED", "0");
            Until("gateway", "LOCALREADY", "0");

            // The second half starts a sign-in and disables the gateway while the sign-in is still
            // pending. The pending flag and the auth state must then fall back to 0.
            Enable();
            Push("gateway", "STARTAUTH");
            Until("gateway", "AUTHPENDING", "1");
            Input("gateway ENABLE 0");
            Until("gateway", "AUTHPENDING", "0");
            Until("gateway", "AUTHSTATE", "0");
            Until("gateway", "ENABLED", "0");
        }

        [Fact]
        public void SignInShowsTheCodeThenSuccessOrFailure()
        {
            Enable();
            var mark = _home.Mark();
            // The count of printed lines so far lets the pulse checks below look only at lines
            // printed after this point.
            var lines = _program.Lines.Count;
            Push("gateway", "STARTAUTH");
            Until("gateway", "AUTHSTATE", "1");
            Assert.Equal("1", Value("gateway", "AUTHPENDING"));
            // A sign-in in progress takes local readiness down until the sign-in is granted.
            Until("gateway", "LOCALREADY", "0");
            using (var http = new HttpClient())
            {
                // This opens the address the gateway shows, with its user code appended, the way
                // the stub's verification_uri_complete builds it. The stub's Verify grants the
                // sign-in on that request.
                http.GetStringAsync(Value("gateway", "VERIFICATION_URL") + "?user_code=" + Value("gateway", "USERCODE")).Wait();
            }
            Until("gateway", "AUTHSTATE", "2");
            // AUTHSUCCESS is a pulse and may already be back at 0. Searching the printed lines
            // catches the moment it was 1.
            Until(() => _program.Lines.Skip(lines).Contains("gateway AUTHSUCCESS = 1"), "AUTHSUCCESS pulse");
            _home.WaitFor<SyncEventArgs>(mark, s => s.ID == Hall);
            Until("gateway", "LOCALREADY", "1");

            // Nobody opens the address this time: the sign-in expires after 3 s.
            lines = _program.Lines.Count;
            Push("gateway", "STARTAUTH");
            Until("gateway", "AUTHSTATE", "1");
            Until("gateway", "AUTHSTATE", "3");
            Assert.Contains("gateway AUTHFAILURE = 1", _program.Lines.Skip(lines));
        }

        [Fact]
        public void LoadMatchesItsDeviceShowsTheNicknameAndQueriesAtOnce()
        {
            Enable();
            Until("hallwall", "NAME$", "Hall wall");
            // The 40 and the on state come from Hall wall's stored state in home.json and can only
            // arrive through the load's first query.
            Until("hallwall", "LEVEL_FB", "40");
            Until("hallwall", "LOADON_FB", "1");
        }

        [Fact]
        public void LoadOnAndOffSwitchTheLight()
        {
            Enable();
            Push("hall", "LOADON");
            Until("hall", "LOADON_FB", "1");
            // A plain LOADON leaves the stub's light at full intensity, 100.
            Until(() => _home.Home.Devices[Hall].on && _home.Home.Devices[Hall].intensity == 100, "Hall on");
            Push("hall", "LOADOFF");
            Until("hall", "LOADOFF_FB", "1");
            Until(() => !_home.Home.Devices[Hall].on, "Hall off");
        }

        [Fact]
        public void LevelSetsTheLightAndZeroTurnsItOff()
        {
            Enable();
            Input("hall LEVEL 60");
            Until(() => _home.Home.Devices[Hall].on && _home.Home.Devices[Hall].intensity == 60, "Hall at 60");
            Until("hall", "LEVEL_FB", "60");
            Input("hall LEVEL 0");
            Until(() => !_home.Home.Devices[Hall].on, "Hall off");
            Until("hall", "LOADOFF_FB", "1");
            // Once level 0 has turned the light off, the level feedback reads 0.
            Assert.Equal("0", Value("hall", "LEVEL_FB"));

            // The same level again, after the light went off, reaches it.
            Input("hall LEVEL 60");
            Until(() => _home.Home.Devices[Hall].on && _home.Home.Devices[Hall].intensity == 60, "Hall at 60 again");
            Until("hall", "LOADON_FB", "1");
        }

        [Fact]
        public void DimUpAndDownRampTheLight()
        {
            Enable();
            // Starting from off, a ramp up at 10 per 200 ms needs ten steps, about 2 s, to reach
            // 100, well within the 10 s wait. The test expects the ramp to run to the end of the
            // range even though Push releases DIMUP at once.
            Push("hall", "LOADOFF");
            Until("hall", "LOADOFF_FB", "1");
            Push("hall", "DIMUP");
            Until("hall", "LEVEL_FB", "100");
            Assert.Equal("1", Value("hall", "LOADON_FB"));
            Push("hall", "DIMDOWN");
            Until("hall", "LOADOFF_FB", "1");
            // Ramping down to 0 sets on to false in the stub, which is what brings LOADOFF_FB.
            Assert.Equal(0, _home.Home.Devices[Hall].intensity);
        }

        [Fact]
        public void TransitionInsideTheLimitsIsUsedAndOutsideRefused()
        {
            Enable();
            // 5 is inside Hall's transition range and is sent with the LOADON. 50 is outside it,
            // so the LOADOFF still goes out but the device keeps 5.
            Input("hall TRANSITION 5");
            Push("hall", "LOADON");
            Until(() => _home.Home.Devices[Hall].on && _home.Home.Devices[Hall].transition == 5, "transition 5");
            Input("hall TRANSITION 50");
            Push("hall", "LOADOFF");
            Until(() => !_home.Home.Devices[Hall].on, "Hall off");
            Assert.Equal(5, _home.Home.Devices[Hall].transition);
        }

        [Fact]
        public void QueryAndThePollBringTheLightsState()
        {
            Enable();
            var hall = _home.Home.Devices[Hall];
            // The test locks the device as the stub does and changes its state without a report.
            // Only a query or the poll can then bring the new values to the module.
            lock (hall)
            {
                hall.on = true;
                hall.intensity = 70;
            }
            Push("hall", "QUERY");
            Until("hall", "LEVEL_FB", "70");
            Assert.Equal("1", Value("hall", "LOADON_FB"));

            // The poll: POLLRATE 10000 (ms) counts as hundredths of a second in the module's wait.
            lock (hall) hall.intensity = 20;
            // 10000 hundredths of a second is 100 s, and the wait of 130 s leaves room for one
            // full poll period plus the query itself.
            Until("hall", "LEVEL_FB", "20", 130);
        }

        [Fact]
        public void TheLightsOwnReportsUpdateTheFeedback()
        {
            Enable();
            // No module input is involved here. The feedback can only come from the report that
            // the stub sends after applying this command.
            SendDatagram(CommandGroup, "{\"led\":{\"on\":true,\"intensity\":35},\"devicesList\":[{\"mac\":\"" + Hall + "\"}]}");
            Until("hall", "LEVEL_FB", "35");
            Until("hall", "LOADON_FB", "1");
        }

        [Fact]
        public void ColourLightSwitchesSetsLevelsDimsAndQueries()
        {
            Enable();
            var lounge = _home.Home.Devices[Lounge];
            Until("lounge", "NAME$", "Lounge strip");
            Push("lounge", "LOADON");
            Until(() => lounge.on && lounge.intensity == 100, "Lounge on");
            Until("lounge", "LOADON_FB", "1");
            Input("lounge LEVEL 40");
            Until(() => lounge.intensity == 40, "Lounge at 40");
            Input("lounge LEVEL 0");
            Until(() => !lounge.on, "Lounge off");
            Until("lounge", "LOADOFF_FB", "1");

            // DIMUP is held at 1, so the ramp keeps going until DIMUP 0 stops it.
            Input("lounge DIMUP 1");
            Until(() => lounge.intensity >= 20, "ramp up");
            Input("lounge DIMUP 0");
            // The 300 ms wait lets a step already in flight land. Over the next 600 ms, three
            // steps would have fallen at 200 ms each, so an unchanged intensity shows the ramp has
            // stopped.
            Thread.Sleep(300);
            var stopped = lounge.intensity;
            Thread.Sleep(600);
            Assert.Equal(stopped, lounge.intensity);
            // A value under 100 shows the release stopped the ramp, rather than the ramp ending at
            // the top of its range.
            Assert.True(stopped < 100);
            Input("lounge LEVEL 0");
            Until(() => !lounge.on, "Lounge off after the ramp");

            lock (lounge)
            {
                lounge.on = true;
                lounge.intensity = 55;
            }
            Push("lounge", "QUERY");
            Until("lounge", "LEVEL_FB", "55");
        }

        [Fact]
        public void RedGreenBlueGoAsOneCommandAndTheReportShowsTheColour()
        {
            Enable();
            // The log length marks the start for Commands, which then counts only the stub's
            // "Home: command" lines for the lounge printed after it.
            var log = _home.Log().Length;
            Input("lounge RED 11");
            Input("lounge GREEN 22");
            Input("lounge BLUE 33");
            Until("lounge", "BLUE_FB", "33");
            Assert.Equal("11", Value("lounge", "RED_FB"));
            Assert.Equal("22", Value("lounge", "GREEN_FB"));
            Assert.Equal("1", Value("lounge", "RGB_MODE"));
            Assert.Equal("0", Value("lounge", "TEMPERATURE_MODE"));
            Assert.Equal(new[] { 11, 22, 33 }, _home.Home.Devices[Lounge].color);
            // Exactly one local command for three colour inputs shows that red, green and blue
            // went out together.
            Assert.Equal(1, _home.Commands(log, Lounge));
        }

        [Fact]
        public void ColourTemperatureInsideTheRangeIsSetAndOutsideRefused()
        {
            Enable();
            Input("lounge COLOR_TEMPERATURE 3500");
            Until("lounge", "TEMPERATURE_MODE", "1");
            Until(() => _home.Home.Devices[Lounge].temperature == 3500, "3500 K");
            Assert.Equal("3500", Value("lounge", "COLOR_TEMPERATURE_FB"));
            Assert.Equal("0", Value("lounge", "RGB_MODE"));

            var log = _home.Log().Length;
            // 9000 K is outside the lounge's range, so no command at all may reach the stub. The
            // feedback stays at 3500.
            Input("lounge COLOR_TEMPERATURE 9000");
            Thread.Sleep(500);
            Assert.Equal(0, _home.Commands(log, Lounge));
            Assert.Equal("3500", Value("lounge", "COLOR_TEMPERATURE_FB"));
        }

        [Fact]
        public void MotionDrivesPirActiveAndADetectionTheTimestamp()
        {
            Enable();
            Until("motion", "NAME$", "Hall motion");
            // Setting no motion first gives a known starting state, whatever earlier tests left.
            _home.Home.SetMotion(HallPir, false);
            Until("motion", "PIR_ACTIVE", "0");
            _home.Home.SetMotion(HallPir, true);
            Until("motion", "PIR_ACTIVE", "1");
            var detected = _program.Value("motion", "TIMESTAMP$");
            Assert.False(string.IsNullOrEmpty(detected));
            _home.Home.SetMotion(HallPir, false);
            Until("motion", "PIR_ACTIVE", "0");
            // The end of motion must leave TIMESTAMP$ as it was, because only a detection sets it.
            Assert.Equal(detected, _program.Value("motion", "TIMESTAMP$"));
        }

        [Fact]
        public void MistakesAreIgnored_EnableBeforeReadyAndACommandBeforeTheSync()
        {
            // A separate host, with its own gateway and a load on channel 0, that discards its
            // printed lines. Its inputs go in before it is ready and before any sync, so they are
            // accepted but no output is ever written, and Value stays null.
            var program = new Host(new[] { "early GATEWAY POLLRATE=100", "nowhere LOAD LOADNAME=Nowhere CHANNEL=0" }, line => { });
            program.Start();
            Assert.True(program.Input("early ENABLE 1"));
            Assert.True(program.Input("nowhere LOADON 1"));
            Thread.Sleep(1500);
            Assert.Null(program.Value("early", "ENABLED"));
            Assert.Null(program.Value("nowhere", "LOADON_FB"));
        }
    }
}
