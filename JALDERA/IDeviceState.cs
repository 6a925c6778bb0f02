/*
 * Describes a tracked device with its id, name, type and current state, and declares the local
 * ready and receive delegates.
 */
namespace JALDERA {
    public interface IDeviceState
    {
        string DeviceId { get; set; }
        string DeviceName { get; set; }
        string DeviceType { get; set; }

        IDevice CurrentState { get; set; }
    }

    public delegate void LocalReadyEventHandler(LocalReadyEventArgs args);

    public delegate void LocalRxEventHandler(LocalRxEventArgs args);
}
