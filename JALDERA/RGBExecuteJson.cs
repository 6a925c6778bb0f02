/*
 * Typed model of a colour EXECUTE request, nested like ExecuteJson: a requestId, inputs with
 * intent and payload, and commands that pair device ids with executions. The params hold a colour
 * and a temperature instead of an on flag.
 */
using System.Collections.Generic;

namespace JALDERA
{
    public class RGBJson
    {
        public string requestId { get; set; }
        
        public List<RGBInput> inputs { get; set; }
    }

    
    public class RGBInput
    {
        public string intent { get; set; }
        public RGBPayload payload { get; set; }
    }
   
    public class RGBPayload
    {
        public List<RGBCommand> commands { get; set; }
    }
   
    public class RGBCommand
    {
        public List<RGBDevice> devices { get; set; }
        public List<RGBExecution> execution { get; set; }
    }
    public class RGBDevice
    {
        public string id { get; set; }
    }
   
    public class RGBExecution
    {
        public string command { get; set; }
        public RGBParams @params { get; set; }
    }
    
    public class RGBParams
    {
        public RGBColor color { get; set; }
        /// <summary>
        /// Nullable, so the temperature can be left unset when only a colour is sent.
        /// </summary>
        public int? temperature { get; set; }
    }
    public class RGBColor
    {
        /// <summary>
        /// The whole colour travels as one integer, matching the spectrumRGB value that
        /// JsonTemplates formats into its colour message.
        /// </summary>
        public int spectrumRGB { get; set; }
    }
    /// <summary>
    /// Wraps a colour with no temperature; RGBExecution does not reference it.
    /// </summary>
    public class RGBColorParams
    {
        public RGBColor color { get; set; }
    }
}
