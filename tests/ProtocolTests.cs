/*
 * DeviceProtocol's rules, through WeldaVioDevice as the modules use it, against stubs/Home.
 */
using System;
using System.IO;
using System.Net.Http;
using JALDERA;
using Xunit;
using static Tests.HomeFixture;

namespace Tests
{
    /// <summary>
    /// Drives WeldaVioDevice against the stub home served by HomeFixture and checks the events it
    /// raises for sign-in, sync, light commands, dimming, colour, temperature, motion and stray
    /// datagrams. Each test first clears or seeds the kept token and takes a mark in the fixture's
    /// event record. It then starts the device through Start and waits for, or counts, only the
    /// events raised after that mark. Every test shares the fixture's one device, and Dispose
    /// disables it after each test so the next Start begins from a stopped device. The "home"
    /// collection keeps tests that share this fixture from running at the same time.
    /// </summary>
    [Collection("home")]
    public class ProtocolTests : IDisposable
    {
        private readonly HomeFixture _home;
        private readonly WeldaVioDevice _device;

        public ProtocolTests(HomeFixture home)
        {
            _home = home;
            _device = home.Device;
        }

        public void Dispose()
        {
            // Without this, a device left running by one test would keep raising events into the
            // next test's record.
            _device.Disable();
        }

        private void Start()
        {
            // Both steps run in this order for every test, so every run starts the device the same
            // way.
            _home.DisableProgram();
            _device.Inititialize(100, 0, 1);
        }

        [Fact]
        public void SignInGrantedKeepsTheTokenReportsSuccessAndSyncs()
        {
            _home.ClearToken();
            var mark = _home.Mark();
            Start();
            _device.StartAuth();

            // Status 1 carries the code and URL. Visiting that URL with the code below plays the
            // user granting sign-in, and only then does status 2 follow.
            var pending = _home.WaitFor<AuthEventArgs>(mark, a => a.status == 1);
            Assert.NotEmpty(pending.code);
            // Before sign-in completes, the device reports that it is not ready (0).
            Assert.Contains(_home.Since<LocalReadyEventArgs>(mark), r => r.Ready == 0);
            using (var http = new HttpClient())
            {
                http.GetStringAsync(pending.url + "?user_code=" + pending.code).Wait();
            }

            _home.WaitFor<AuthEventArgs>(mark, a => a.status == 2);
            var sync = _home.WaitFor<SyncEventArgs>(mark, s => s.ID == Lounge);
            Assert.Equal("Lounge strip", sync.Nickname);
            Assert.Equal(2700, sync.TemperatureMin);
            Assert.Equal(6500, sync.TemperatureMax);
            Assert.Equal(10000, sync.PollRate);
            Assert.True(File.Exists(Path.Combine(_home.Storage, "token")));
            // The last readiness report after the mark must be 1, so the device ends ready once
            // sync has run.
            Assert.Equal(1, _home.Since<LocalReadyEventArgs>(mark)[^1].Ready);
        }

        [Fact]
        public void SignInNotGrantedInTimeFails()
        {
            _home.ClearToken();
            var mark = _home.Mark();
            Start();
            _device.StartAuth();

            // Nobody visits the URL, so sign-in is never granted and ends in status 3 with no
            // token written.
            _home.WaitFor<AuthEventArgs>(mark, a => a.status == 3);
            Assert.DoesNotContain(_home.Since<AuthEventArgs>(mark), a => a.status == 2);
            Assert.False(File.Exists(Path.Combine(_home.Storage, "token")));
        }

        [Fact]
        public void SignInWithTheCloudUnreachableFails()
        {
            _home.ClearToken();
            // The cloud URL now points away from the stub, so not even the pending step can be
            // reached.
            Environment.SetEnvironmentVariable("JALDERA_CLOUD_URL", "http://127.0.0.1:1");
            try
            {
                var mark = _home.Mark();
                Start();
                _device.StartAuth();
                _home.WaitFor<AuthEventArgs>(mark, a => a.status == 3);
                Assert.DoesNotContain(_home.Since<AuthEventArgs>(mark), a => a.status == 1);
            }
            finally
            {
                // The finally block restores the stub's URL even when the test fails, so later
                // tests still reach the stub.
                Environment.SetEnvironmentVariable("JALDERA_CLOUD_URL", "http://127.0.0.1:" + Port);
            }
        }

        [Fact]
        public void InitSyncsWithAKeptTokenAndFailsWithARefusedOne()
        {
            _home.ClearToken();
            // With a token already kept, Start alone signs in and syncs, with no StartAuth call.
            _home.KeepGrantedToken();
            var mark = _home.Mark();
            // Nicknames are optional: a device without one syncs with an empty nickname.
            var nickname = _home.Home.Devices[Hall].nickname;
            // The nickname is restored in finally so that other tests still see the stub's own
            // value.
            _home.Home.Devices[Hall].nickname = null;
            try
            {
                Start();
            }
            finally
            {
                _home.Home.Devices[Hall].nickname = nickname;
            }
            Assert.Equal("", _home.WaitFor<SyncEventArgs>(mark, s => s.ID == Hall).Nickname);
            Assert.Equal("Hall wall", _home.WaitFor<SyncEventArgs>(mark, s => s.ID == HallWall).Nickname);
            _home.WaitFor<AuthEventArgs>(mark, a => a.status == 2);
            _device.Disable();

            // The kept token is overwritten with one the stub does not accept. The next Start must
            // then end in status 3 and raise no sync.
            new PersistData(new Log(false, false)).Save("token", "refused");
            mark = _home.Mark();
            Start();
            _home.WaitFor<AuthEventArgs>(mark, a => a.status == 3);
            Assert.Empty(_home.Since<SyncEventArgs>(mark));
        }

        [Fact]
        public void WithoutAKeptTokenInitDoesNothing()
        {
            _home.ClearToken();
            var mark = _home.Mark();
            Start();
            // This gives any stray event time to arrive before the test asserts that none came.
            System.Threading.Thread.Sleep(500);
            Assert.Empty(_home.Since<AuthEventArgs>(mark));
            Assert.Empty(_home.Since<SyncEventArgs>(mark));
        }

        [Fact]
        public void PlainLightCommandsComeBackAsReportsAndQueries()
        {
            _home.ClearToken();
            _home.KeepGrantedToken();
            // Started again after a stop, the library raises each report once.
            Start();
            _device.Disable();
            Start();

            var on = _home.Mark();
            _device.SetPower(Hall, 1, 0);
            // Turning power on reports the light at level 100.
            _home.WaitFor<LedEventArgs>(on, e => e.ID == Hall && e.On == 1 && e.Level == 100);

            // Another light's level within the 300 ms reaches that light too.
            var mark = _home.Mark();
            _device.SetLevel(Hall, 30, 4);
            _device.SetLevel(Lounge, 30, 4);
            _home.WaitFor<LedEventArgs>(mark, e => e.ID == Hall && e.Level == 30);
            _home.WaitFor<RGBLedEventArgs>(mark, e => e.ID == Lounge && e.Level == 30);
            // The transition value passed with SetLevel reaches the stub unchanged.
            Assert.Equal(4, _home.Home.Devices[Hall].transition);
            _device.QueryDevice(Hall);
            _home.WaitFor<QueryEventArgs>(mark, q => q.id == Hall && q.level == 30);
            // The level-100 report must appear exactly once, even though the device was stopped
            // and started again.
            Assert.Single(_home.Since<LedEventArgs>(on), e => e.ID == Hall && e.Level == 100);

            mark = _home.Mark();
            _device.SetLevel(Hall, 0, 4);
            // A level of 0 is reported as off as well as level 0.
            _home.WaitFor<LedEventArgs>(mark, e => e.ID == Hall && e.On == 0 && e.Level == 0);
            _device.QueryDevice(Hall);
            _home.WaitFor<QueryEventArgs>(mark, q => q.id == Hall && q.level == 0);
        }

        [Fact]
        public void DimRampsUntilStop()
        {
            _home.ClearToken();
            _home.KeepGrantedToken();
            Start();
            // The ramp starts with the light off, so it must climb from low.
            _device.SetPower(Hall, 0, 0);

            var mark = _home.Mark();
            _device.DimUp(Hall, 1);
            _home.WaitFor<LedEventArgs>(mark, e => e.ID == Hall && e.Level >= 20);
            _device.DimStop(Hall);
            // The first report at 20 or above after the mark gives the level at roughly the moment
            // of the stop.
            var level = _home.WaitFor<LedEventArgs>(mark, e => e.ID == Hall && e.Level >= 20).Level;
            System.Threading.Thread.Sleep(600);
            // Six hundred milliseconds after the stop, the stub's intensity may sit at most 10
            // above that level, and it must stay below 100. For example, a report of 25 allows 25
            // to 35. A ramp that kept running would pass these bounds.
            Assert.InRange(_home.Home.Devices[Hall].intensity, level, level + 10);
            Assert.True(_home.Home.Devices[Hall].intensity < 100);
        }

        [Fact]
        public void ColourAndTemperatureCommandsComeBackAsTheirEvents()
        {
            _home.ClearToken();
            _home.KeepGrantedToken();
            Start();

            var mark = _home.Mark();
            // Remembering the log's length lets Commands count only the commands sent after this
            // point.
            var log = _home.Log().Length;
            _device.SetColor(Lounge, "red", 0, 10);
            _device.SetColor(Lounge, "green", 0, 20);
            _device.SetColor(Lounge, "blue", 0, 30);
            _home.WaitFor<RGBLedEventArgs>(mark, e => e.ID == Lounge && e.Red == 10 && e.Green == 20 && e.Blue == 30);
            // Three channel calls in quick succession reach Lounge as one command.
            Assert.Equal(1, _home.Commands(log, Lounge));

            // A channel left out keeps the light's last reported value; a channel for another
            // light within the 100 ms goes to that light alone.
            mark = _home.Mark();
            _device.SetColor(Lounge, "red", 0, 99);
            _device.SetColor(Hall, "blue", 0, 5);
            _home.WaitFor<RGBLedEventArgs>(mark, e => e.ID == Lounge && e.Red == 99 && e.Green == 20 && e.Blue == 30);
            _home.WaitFor<LedEventArgs>(mark, e => e.ID == Hall);
            // The Hall light's colour holds only the blue value sent to it, so no Lounge channel
            // leaked into it.
            Assert.Equal(new[] { 0, 0, 5 }, _home.Home.Devices[Hall].color);

            // A temperature command keeps the light's reported on state: off here.
            mark = _home.Mark();
            _device.SetPower(Lounge, 0, 0);
            _home.WaitFor<RGBLedEventArgs>(mark, e => e.ID == Lounge && e.On == 0);
            _device.SetTemperature(Lounge, 3000);
            var white = _home.WaitFor<TemperatureLedEventArgs>(mark, e => e.ID == Lounge);
            Assert.Equal(3000, white.Temperature);
            Assert.Equal(0, white.On);
        }

        [Fact]
        public void MotionIsRaisedOnlyWhenItChanges()
        {
            _home.ClearToken();
            Start();

            _home.Home.SetMotion(HallPir, false);
            var mark = _home.Mark();
            _home.Home.SetMotion(HallPir, true);
            var motion = _home.WaitFor<PirEventArgs>(mark, p => p.ID == HallPir && p.On == 1);
            Assert.NotEmpty(motion.TimeStamp);
            // A second true, with motion already on, must raise no event.
            _home.Home.SetMotion(HallPir, true);
            _home.Home.SetMotion(HallPir, false);
            _home.WaitFor<PirEventArgs>(mark, p => p.ID == HallPir && p.On == 0);
            // Exactly one on event shows that the repeated true was dropped.
            Assert.Single(_home.Since<PirEventArgs>(mark), p => p.On == 1);
        }

        [Fact]
        public void ADatagramThatIsNoReportIsLoggedAndTheNextReportArrives()
        {
            _home.ClearToken();
            Start();

            // Longer than the report that follows, so that no byte of it may stay behind.
            SendDatagram("224.3.156.191", "not a report " + new string('x', 200));

            // Any report must now come through whole, parsed separately from the rejected
            // datagram.
            var mark = _home.Mark();
            _home.Home.SetMotion(HallPir, false);
            _home.Home.SetMotion(HallPir, true);
            _home.WaitFor<PirEventArgs>(mark, p => p.ID == HallPir && p.On == 1);
            // The rejected datagram leaves a LOCAL_RX entry in the log.
            Assert.Contains("LOCAL_RX", _home.Log());
        }
    }
}
