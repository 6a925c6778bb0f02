/*
 * Stand-in for the control processor's SDK: the namespaces that the modules name only in their
 * using lines. Each holds one empty marker so that the namespace exists.
 */
namespace Crestron.SimplSharp.CrestronIO { internal static class Marker { } }
namespace Crestron.SimplSharpPro { internal static class Marker { } }
namespace Crestron.SimplSharpPro.CrestronThread { internal static class Marker { } }
namespace Crestron.SimplSharpPro.Diagnostics { internal static class Marker { } }
namespace Crestron.SimplSharpPro.EthernetCommunication { internal static class Marker { } }
namespace Crestron.SimplSharpPro.UI { internal static class Marker { } }
namespace Crestron.Logos.SplusObjects.CrestronIO { internal static class Marker { } }
namespace Crestron.Logos.SplusObjects.DmNvx { internal static class Marker { } }
