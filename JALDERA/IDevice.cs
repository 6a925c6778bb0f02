/// <summary>
/// Minimum shape of a device state: whether it is on, and its type string.
/// </summary>
public interface IDevice
{
    bool on { get; set; }
    string type { get; set; }

}
