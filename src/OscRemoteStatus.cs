/// <summary>
/// Three-way connection state of a remote endpoint, including unknown.
/// </summary>
public enum OscRemoteStatus
{
    Connected,
    Disconnected,
    Unknown,
}
