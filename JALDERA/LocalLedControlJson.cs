/*
 * Newtonsoft model for a local light command. Every optional field uses
 * DefaultValueHandling.Ignore, so anything left at its default is left out of the JSON. Nullable
 * on, intensity and transition therefore appear only when set, while led and timestamp are always
 * written.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JALDERA

{
    public class LocalLedControlJSon
    {
		[JsonProperty("groupId", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<string> GroupId { get; set; }

		[JsonProperty("led")] 
		public LedControl Led { get; set; }

		[JsonProperty("timestamp")] 
		public Int64 Timestamp { get; set; }

		/// <summary>
		/// Ignore drops only the type default, which is null for a list. The initial empty list
		/// therefore still serializes as an empty array unless it is set to null.
		/// </summary>
		[JsonProperty("devicesList", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<DevicesList> DevicesList { get; set; } = new List<DevicesList>();
	}

	public class DevicesList
	{
		[JsonProperty("mac")] 
		public string Mac { get; set; }
	}
	/// <summary>
	/// Has no members and is not referenced; GroupId is a list of strings.
	/// </summary>
	public class GroupID

	{
	}

	public class LedControl
	{
		[JsonProperty("on", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool? On { get; set; }

		[JsonProperty("intensity", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Int32? Intensity { get; set; }
		
		[JsonProperty("dim", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Dim { get; set; }
		
		[JsonProperty("transition", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Int32? Transition { get; set; }
	}
}
