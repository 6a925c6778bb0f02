/*
 * Builds smart-home request bodies as strings by filling fixed JSON templates with string.Format.
 * Every message except the ekey one gets a fresh GUID as its requestId. The three ExecuteMessage
 * overloads first format a params fragment, then splice it into an execute template.
 */
using System;

namespace JALDERA
{
    public class JsonTemplates
    {
        /// <summary>
        /// Literal braces are doubled because string.Format would otherwise read them as
        /// placeholders; each {{ or }} comes out as a single brace.
        /// </summary>
        private readonly string _syncJson = @"{{ ""requestId"": ""{0}"",
	""inputs"": [{{
    ""intent"": ""action.devices.SYNC""
  }}]
}}";



        private readonly string _executeJson = @"{{""requestId"":""{0}"",""inputs"":[{{""intent"":""action.devices.EXECUTE"",""payload"":{{""commands"":[{{""devices"":[{{""id"":""{1}""}}],""execution"":[{{""command"":""action.devices.commands.OnOff"",{2}}}]}}]}}}}]}}";

        private readonly string _executeColor = @"{{""requestId"":""{0}"",""inputs"":[{{""intent"":""action.devices.EXECUTE"",""payload"":{{""commands"":[{{""devices"":[{{""id"":""{1}""}}],""execution"":[{{""command"":""action.devices.commands.ColorAbsolute"",{2}}}]}}]}}}}]}}";


        /// <summary>
        /// Placeholder {0} takes a bare JSON boolean, so callers must pass lowercase true or false.
        /// </summary>
        private readonly string _onOffParams = "\"params\":{{\"on\":{0}}}";

        private readonly string _levelParams = "\"params\":{{\"on\":{0},\"brightness\":{1}}}";

        private readonly string _colorParams = "\"params\":{{\"color\":{{\"spectrumRGB\":{0}}}}}";

        private readonly string _ekeyJson = "{{ \"deviceId\": \"{0}\" }}";
        
        private readonly string _queryJson = @"{{
  ""requestId"": ""{0}"",
  ""inputs"": [
    {{
      ""intent"": ""action.devices.QUERY"",
      ""payload"": {{
        ""devices"": [
          {{
            ""id"": ""{1}""
          }}
        ]
      }}
    }}
  ]
}}";


        public string SyncMessage()
        {
            var uid = Guid.NewGuid().ToString();
            return string.Format(_syncJson, uid);
        }


        public string ExecuteMessage(string id, bool state)
        {
            var uid = Guid.NewGuid().ToString();
            // bool.ToString gives "True" or "False", and lowercasing makes it a JSON literal. For
            // example, ExecuteMessage("a", true) yields "params":{"on":true} inside the OnOff
            // command.
            var body = string.Format(_onOffParams, state.ToString().ToLower());
            return string.Format(_executeJson, uid, id, body);
        }
        /// <summary>
        /// Produces only a deviceId object, with no requestId or intent.
        /// </summary>
        public string ExecuteEkey(string id)
        {
            return string.Format(_ekeyJson, id);
        }
        public string ExecuteMessage(string id, bool state, ushort level)
        {
            var uid = Guid.NewGuid().ToString();
            // For example, state false and level 50 give "params":{"on":false,"brightness":50};
            // the command name stays OnOff because the same execute template is used.
            var body = string.Format(_levelParams, state.ToString().ToLower(), level);
            return string.Format(_executeJson, uid, id, body);
        }

        public string ExecuteMessage(string id, int color)
        {
            var uid = Guid.NewGuid().ToString();
            // The int is written as a decimal number under spectrumRGB and placed in the
            // ColorAbsolute template.
            var body = string.Format(_colorParams, color);
            return string.Format(_executeColor, uid, id, body);
        }

        public string QueryMessage(string id)
        {
            var uid = Guid.NewGuid().ToString();
            return string.Format(_queryJson, uid, id);
            
        }
    }
}
