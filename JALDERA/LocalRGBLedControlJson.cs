/*
 * Newtonsoft model for a local colour light command. Unlike LocalLedControlJSon, on and intensity
 * are not nullable, so they are always written, false and 0 included. devicesList has no ignore
 * setting, so it is always written, as an empty array when no devices are added. The optional
 * settings use NullValueHandling.Ignore and drop out only when null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JALDERA
{
	public class LocalRGBLedControlJson
	{
		/// <summary>
		/// The group list is omitted only when it is null; an empty list is still written.
		/// </summary>
		[JsonProperty("groupId", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<string> GroupId { get; set; }

		[JsonProperty("led")] 
		public LedSettings Led { get; set; }

		[JsonProperty("timestamp")] 
		public Int64 Timestamp { get; set; }

		[JsonProperty("devicesList")] 
		public List<LedDeviceInfo> DevicesList { get; set; } = new List<LedDeviceInfo>();
	}

	public class LedDeviceInfo
	{
		[JsonProperty("mac")] 
		public string Mac { get; set; }
	}

	
	public class LedSettings
	{
		[JsonProperty("on")]
		public bool On { get; set; }
		
		[JsonProperty("intensity")]
		public Int32 Intensity { get; set; }
		
		[JsonProperty("mode", NullValueHandling = NullValueHandling.Ignore)]
		public string Mode { get; set; }
		
		/// <summary>
		/// A list of integers, unlike the single spectrumRGB integer in the cloud colour messages.
		/// </summary>
		[JsonProperty("color", NullValueHandling = NullValueHandling.Ignore)]
		public List<Int32> Color { get; set; }
		
		[JsonProperty("temperature", NullValueHandling = NullValueHandling.Ignore)]
		public Int32? Temperature { get; set; }
		
		[JsonProperty("transition", NullValueHandling = NullValueHandling.Ignore)]
		public Int32? Transition { get; set; }

		[JsonProperty("dim", NullValueHandling = NullValueHandling.Ignore)]
		public string Dim { get; set; }
	}
}
