/*
 * Stand-in for the control processor's SIMPL+ runtime (Crestron.Logos.SplusObjects and
 * Crestron.Logos.SplusLibrary), with only the members that the modules call and what a host needs
 * to place one. A host creates a module, calls LogosSplusInitialize, LogosSimplSharpInitialize,
 * sets its parameters, runs FunctionMain on a thread of its own and then calls
 * InitializationComplete. Input changes run the module's handlers in order on the module's own
 * event thread, as the processor runs them apart from the program that drives the signals.
 * Outputs keep their value and raise OutputChange when it changes. SIMPL+ times (waits, Delay,
 * Pulse) count hundredths of a second.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding
    {
        eEncodingASCII = 1,
        eEncodingUTF16 = 2
    }

    public class SplusExecutionContext
    {
        public int SourceCodeLine { get; set; }
    }

    public delegate void WaitFunction(object stateInfo);

    public class Wait
    {
        private readonly SplusObject _owner;
        private readonly Timer _timer;
        internal string Name { get; private set; }

        internal Wait(SplusObject owner, string name, int time, WaitFunction callback)
        {
            _owner = owner;
            Name = name;
            _timer = new Timer(_ =>
            {
                try { callback(this); }
                catch (Exception e) { ErrorLog.Exception("Wait " + name, e); }
            }, null, Timeout.Infinite, Timeout.Infinite);
            Retime(time);
        }

        internal void Retime(int time) { _timer.Change(time * 10L, Timeout.Infinite); }

        public void RemoveFromList() { _owner.RemoveWait(this); }
    }

    public class InputChangeHandlerWrapper
    {
        internal Func<object, object> Handler { get; private set; }

        public InputChangeHandlerWrapper(Func<object, object> handler, bool isCriticalSection)
        {
            Handler = handler;
        }
    }

    public class SignalEventArgs : EventArgs
    {
        public object Signal { get; private set; }

        public SignalEventArgs(object signal) { Signal = signal; }
    }

    /// <summary>A signal or parameter of a module, by its index in the module's lists.</summary>
    public abstract class SplusIO
    {
        public uint Index { get; private set; }
        protected readonly SplusObject Owner;

        protected SplusIO(uint index, SplusObject owner)
        {
            Index = index;
            Owner = owner;
        }

        protected void RunHandlers(List<InputChangeHandlerWrapper> handlers)
        {
            var args = new SignalEventArgs(this);
            foreach (var wrapper in handlers.ToArray())
            {
                Owner.Post(() => wrapper.Handler(args));
            }
        }
    }

    public class DigitalInput : SplusIO
    {
        public List<InputChangeHandlerWrapper> OnDigitalPush { get; } = new List<InputChangeHandlerWrapper>();
        public List<InputChangeHandlerWrapper> OnDigitalRelease { get; } = new List<InputChangeHandlerWrapper>();
        public ushort Value { get; private set; }

        public DigitalInput(uint index, SplusObject owner) : base(index, owner) { }

        /// <summary>The host drives the input: 0 to 1 is a push, 1 to 0 a release.</summary>
        public void SetValue(ushort value)
        {
            var old = Value;
            Value = (ushort)(value == 0 ? 0 : 1);
            if (old == 0 && Value == 1) RunHandlers(OnDigitalPush);
            if (old == 1 && Value == 0) RunHandlers(OnDigitalRelease);
        }
    }

    public class AnalogInput : SplusIO
    {
        public List<InputChangeHandlerWrapper> OnAnalogChange { get; } = new List<InputChangeHandlerWrapper>();
        public ushort UshortValue { get; private set; }

        public AnalogInput(uint index, SplusObject owner) : base(index, owner) { }

        /// <summary>The host drives the input; each value it sends is a change.</summary>
        public void SetValue(ushort value)
        {
            UshortValue = value;
            RunHandlers(OnAnalogChange);
        }
    }

    /// <summary>An output holding a number: it keeps its value and reports each change.</summary>
    public abstract class UShortOutput : SplusIO
    {
        private ushort _value;

        protected UShortOutput(uint index, SplusObject owner) : base(index, owner) { }

        public ushort Value
        {
            get { return _value; }
            set
            {
                var changed = _value != value;
                _value = value;
                if (changed) Owner.RaiseOutputChange(this, value);
            }
        }
    }

    public class DigitalOutput : UShortOutput
    {
        public DigitalOutput(uint index, SplusObject owner) : base(index, owner) { }
    }

    public class AnalogOutput : UShortOutput
    {
        public AnalogOutput(uint index, SplusObject owner) : base(index, owner) { }
    }

    public class StringOutput : SplusIO
    {
        private string _value = "";

        public StringOutput(uint index, SplusObject owner) : base(index, owner) { }

        public void UpdateValue(string value)
        {
            value = value ?? "";
            var changed = _value != value;
            _value = value;
            if (changed) Owner.RaiseOutputChange(this, value);
        }

        public void UpdateValue(CrestronString value) { UpdateValue(value.ToString()); }
    }

    public class UShortParameter : SplusIO
    {
        public ushort Value { get; set; }

        public UShortParameter(uint index, SplusObject owner) : base(index, owner) { }
    }

    public class StringParameter : SplusIO
    {
        public string Value { get; set; } = "";

        public StringParameter(uint index, SplusObject owner) : base(index, owner) { }

        public override string ToString() { return Value; }

        public static explicit operator CrestronString(StringParameter parameter)
        {
            var text = new CrestronString(CrestronStringEncoding.eEncodingASCII, 255, parameter.Owner);
            text.UpdateValue(parameter.Value);
            return text;
        }
    }

    /// <summary>A SIMPL+ string of bounded length; it compares equal to a string of the same text.</summary>
    public class CrestronString
    {
        private readonly int _maxLength;
        private string _value = "";

        public CrestronString(CrestronStringEncoding encoding, int maxLength, SplusObject owner)
        {
            _maxLength = maxLength;
        }

        public void UpdateValue(string value)
        {
            value = value ?? "";
            _value = value.Length > _maxLength ? value.Substring(0, _maxLength) : value;
        }

        public override string ToString() { return _value; }

        public override bool Equals(object obj)
        {
            return obj != null && obj.ToString() == _value && (obj is string || obj is CrestronString);
        }

        public override int GetHashCode() { return _value.GetHashCode(); }

        public static bool operator ==(CrestronString a, string b) { return a?.ToString() == b; }
        public static bool operator !=(CrestronString a, string b) { return !(a == b); }
        public static bool operator ==(string a, CrestronString b) { return b == a; }
        public static bool operator !=(string a, CrestronString b) { return !(b == a); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int index, bool isNVRAM, bool isGlobal) { }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject caller) { }

        public void PopulateCustomAttributeList(bool isNVRAM) { }
    }

    /// <summary>A serial buffer input that a gather reads.</summary>
    public class BufferInput
    {
        public void SetCanSpawnEvent() { }
    }

    public class GatherEventArgs : EventArgs
    {
        public int Results { get; set; }
        public string RxString { get; set; }
        public BufferInput Input { get; set; }
    }

    public delegate string ResolveHostNameFunction(string hostName);

    public class SocketInfo
    {
        public SocketInfo(int socketCount, SplusObject owner) { }

        public string ResolveHostName(string hostName)
        {
            return Dns.GetHostAddresses(hostName)[0].ToString();
        }
    }

    public static class InitialParametersClass
    {
        public static ResolveHostNameFunction ResolveHostName { get; set; }
    }

    public abstract class SplusObject
    {
        protected readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
        protected readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        protected readonly Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
        protected readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
        protected readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        protected readonly Dictionary<uint, SplusIO> m_ParameterList = new Dictionary<uint, SplusIO>();
        protected SplusStructureBase NVRAM { get; set; }

        private readonly string _instanceName;
        private readonly ManualResetEvent _initialized = new ManualResetEvent(false);
        private readonly BlockingCollection<Action> _events = new BlockingCollection<Action>();
        private readonly List<Wait> _waits = new List<Wait>();

        /// <summary>Raised with the output and its new value each time an output changes.</summary>
        public event Action<SplusIO, object> OutputChange;

        protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding)
        {
            _instanceName = instanceName;
            new Thread(() => { foreach (var run in _events.GetConsumingEnumerable()) run(); })
            { IsBackground = true, Name = instanceName }.Start();
        }

        public abstract object FunctionMain(object obj);
        public abstract void LogosSplusInitialize();
        public abstract void LogosSimplSharpInitialize();

        /// <summary>The host says that the program has started: FunctionMain goes on.</summary>
        public void InitializationComplete() { _initialized.Set(); }

        internal void Post(Action run) { _events.Add(run); }

        internal void RaiseOutputChange(SplusIO output, object value) { OutputChange?.Invoke(output, value); }

        public string GetSymbolInstanceName() { return _instanceName; }

        protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }
        protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode() { return new SplusExecutionContext(); }
        protected SplusExecutionContext SplusThreadStartCode(object eventInfo) { return new SplusExecutionContext(); }

        protected void ObjectCatchHandler(Exception e)
        {
            ErrorLog.Exception(_instanceName, e);
        }

        protected void ObjectFinallyHandler() { }
        protected void ObjectFinallyHandler(object eventInfo) { }

        protected void WaitForInitializationComplete() { _initialized.WaitOne(); }

        protected void Trace(string message, params object[] args)
        {
            // This stub formats with .NET composite placeholders such as {0}, not the printf-style
            // specifiers such as %d that SIMPL+ Trace takes.
            CrestronConsole.PrintLine("[{0}] {1}", _instanceName, args.Length == 0 ? message : string.Format(message, args));
        }

        protected void MakeString(CrestronString destination, string format, params object[] args)
        {
            // This stub formats with .NET composite placeholders such as {0}, while SIMPL+
            // MakeString takes printf-style specifiers such as %d. string.Format copies a %d
            // through as plain text.
            destination.UpdateValue(string.Format(format, args));
        }

        /// <summary>Starts a named wait; a wait of that name that is still pending is left as it is.</summary>
        protected void CreateWait(string name, int time, WaitFunction callback)
        {
            lock (_waits)
            {
                if (_waits.Exists(w => w.Name == name)) return;
                _waits.Add(new Wait(this, name, time, callback));
            }
        }

        protected void RetimeWait(int time, string name)
        {
            lock (_waits)
            {
                var wait = _waits.Find(w => w.Name == name);
                if (wait != null) wait.Retime(time);
            }
        }

        internal void RemoveWait(Wait wait)
        {
            lock (_waits) _waits.Remove(wait);
        }
    }
}

namespace Crestron.Logos.SplusLibrary
{
    using Crestron.Logos.SplusObjects;

    public static class Functions
    {
        public static bool TestForTrue(int value) { return value != 0; }

        public static bool TestForTrue(bool value) { return value; }

        public static int BoolToInt(bool value) { return value ? 1 : 0; }

        public static int ToSignedLongInteger(int value) { return value; }

        public static int Length(string value) { return value == null ? 0 : value.Length; }

        /// <summary>Raises the output now and lowers it after time hundredths of a second.</summary>
        public static void Pulse(int time, DigitalOutput output)
        {
            output.Value = 1;
            Task.Delay(time * 10).ContinueWith(_ => output.Value = 0);
        }

        public static void Delay(int time) { Thread.Sleep(time * 10); }

        public static ushort Random(ushort min, ushort max)
        {
            return (ushort)System.Random.Shared.Next(min, max + 1);
        }

        /// <summary>
        /// Does nothing in this stub, which has no gather at all. On the processor it re-arms an
        /// asynchronous gather on the buffer so that its handler can fire again.
        /// </summary>
        public static void RearmGatherAsync(BufferInput input) { }
    }
}
