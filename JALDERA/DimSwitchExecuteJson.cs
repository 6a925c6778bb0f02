/*
 * Typed model of a brightness EXECUTE request, nested like ExecuteJson. DimCommand reuses
 * ExecuteDevice for its device ids, and the params carry only a brightness.
 */
using System.Collections.Generic;

namespace JALDERA
{
    public class DimJson
    {
        public string requestId { get; set; }
        public List<DimInput> inputs { get; set; }
        
    }

    public class DimInput
    {
        public string intent { get; set; }
        public DimPayload payload { get; set; }
    }

    public class DimPayload
    {
        public List<DimCommand> commands { get; set; }
    }

    public class DimCommand
    {
        public List<ExecuteDevice> devices { get; set; }
        public List<DimExecution> execution { get; set; }
    }

    public class DimExecution
    {
        public string command { get; set; }
        public DimParams @params { get; set; }
    }

    public class DimParams
    {
        /// <summary>
        /// Typed as ushort, so brightness cannot be negative.
        /// </summary>
        public ushort brightness { get; set; }
    }
    /// <summary>
    /// Has the same single deviceId shape as the _ekeyJson template in JsonTemplates.
    /// </summary>
    public class EkeyParams
    {
        public string deviceId { get; set; }
    }


}
