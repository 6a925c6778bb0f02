/*
 * Typed model of an on/off EXECUTE request, with the same nesting as the template JSON. A
 * requestId sits over a list of inputs, each input has an intent and a payload of commands, and
 * each command pairs device ids with executions.
 */
using System.Collections.Generic;

namespace JALDERA
{
    public class ExecuteJson
    {
        public string requestId { get; set; }
        public List<Input> inputs { get; set; }
    }
    public class ExecuteDevice
    {
        public string id { get; set; }
    }
    public class Params
    {
        public bool on { get; set; }
    }
    public class Execution
    {
        public string command { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword serve as a property name, so a serializer that uses
        /// property names writes it as "params".
        /// </summary>
        public Params @params { get; set; }
    }
    public class Command
    {
        public List<ExecuteDevice> devices { get; set; }
        public List<Execution> execution { get; set; }
    }
    public class ExecutePayload
    {
        public List<Command> commands { get; set; }
    }
    /// <summary>
    /// Carries the intent text, such as the EXECUTE intent string used in the templates, along with
    /// its command payload.
    /// </summary>
    public class Input
    {
        public string intent { get; set; }
        public ExecutePayload payload { get; set; }  
    }
}
