/*
 * Does the SIMPL program's part, and no more: places the modules that a program file lists, sets
 * their parameters, starts them as the processor does, and joins their signals to typed lines.
 * A signal is known by its name in the module, with __DOLLAR__ written as $.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Crestron.Logos.SplusObjects;

namespace Example
{
    public class Host
    {
        private static readonly Dictionary<string, Type> ModuleTypes = new Dictionary<string, Type>
        {
            { "GATEWAY", typeof(UserModule_WELDAVIO_GATEWAY_V2.UserModuleClass_WELDAVIO_GATEWAY_V2) },
            { "LOAD", typeof(UserModule_WELDAVIO_LOAD_V2.UserModuleClass_WELDAVIO_LOAD_V2) },
            { "RGB", typeof(UserModule_WELDAVIO_RGB_V2.UserModuleClass_WELDAVIO_RGB_V2) },
            { "PIR", typeof(UserModule_WELDAVIO_PIR_V2.UserModuleClass_WELDAVIO_PIR_V2) }
        };

        private readonly Dictionary<string, SplusObject> _modules = new Dictionary<string, SplusObject>();
        private readonly Dictionary<string, Dictionary<string, SplusIO>> _signals = new Dictionary<string, Dictionary<string, SplusIO>>();
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();
        private readonly Action<string> _print;

        /// <summary>Every output change so far, as printed.</summary>
        public List<string> Lines { get; } = new List<string>();

        /// <summary>Places the modules of a program: one line each, blank lines and # comments aside.</summary>
        public Host(IEnumerable<string> program, Action<string> print)
        {
            _print = print;
            foreach (var line in program.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                var name = words[0];
                var module = (SplusObject)Activator.CreateInstance(ModuleTypes[words[1]], name, name, CrestronStringEncoding.eEncodingASCII);
                _modules[name] = module;
                foreach (var parameter in words.Skip(2))
                {
                    var at = parameter.IndexOf('=');
                    _parameters[name + " " + parameter.Substring(0, at)] = parameter.Substring(at + 1);
                }
                module.OutputChange += (output, value) => Changed(name, output, value);
            }
        }

        /// <summary>
        /// Starts each module as the processor does, then says that initialization is complete and
        /// waits for each FunctionMain to finish.
        /// </summary>
        public void Start()
        {
            var mains = new List<Thread>();
            foreach (var entry in _modules)
            {
                var module = entry.Value;
                module.LogosSplusInitialize();
                module.LogosSimplSharpInitialize();
                _signals[entry.Key] = module.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(f => typeof(SplusIO).IsAssignableFrom(f.FieldType))
                    .ToDictionary(f => f.Name.Replace("__DOLLAR__", "$"), f => (SplusIO)f.GetValue(module));
                foreach (var signal in _signals[entry.Key])
                {
                    string value;
                    if (!_parameters.TryGetValue(entry.Key + " " + signal.Key, out value)) continue;
                    if (signal.Value is UShortParameter) ((UShortParameter)signal.Value).Value = ushort.Parse(value);
                    if (signal.Value is StringParameter) ((StringParameter)signal.Value).Value = value;
                }
                var main = new Thread(() => module.FunctionMain(null)) { IsBackground = true };
                main.Start();
                mains.Add(main);
            }
            foreach (var module in _modules.Values) module.InitializationComplete();
            foreach (var main in mains) main.Join();
        }

        /// <summary>
        /// Takes a typed line, &lt;instance&gt; &lt;SIGNAL&gt; &lt;value&gt;: a digital input is
        /// pushed by 1 and released by 0, an analog input takes the value. False when the line names
        /// no input.
        /// </summary>
        public bool Input(string line)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, SplusIO> signals;
            SplusIO signal;
            ushort value;
            if (words.Length != 3 || !_signals.TryGetValue(words[0], out signals) ||
                !signals.TryGetValue(words[1], out signal) || !ushort.TryParse(words[2], out value))
            {
                return false;
            }
            if (signal is DigitalInput) ((DigitalInput)signal).SetValue(value);
            else if (signal is AnalogInput) ((AnalogInput)signal).SetValue(value);
            else return false;
            return true;
        }

        /// <summary>The last value an output showed, or null before its first change.</summary>
        public string Value(string instance, string signal)
        {
            var prefix = instance + " " + signal + " = ";
            lock (Lines)
            {
                var line = Lines.LastOrDefault(l => l.StartsWith(prefix));
                return line?.Substring(prefix.Length);
            }
        }

        private void Changed(string instance, SplusIO output, object value)
        {
            var name = _signals[instance].First(s => s.Value == output).Key;
            var line = string.Format("{0} {1} = {2}", instance, name, value);
            lock (Lines) Lines.Add(line);
            _print(line);
        }
    }
}
