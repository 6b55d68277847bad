/// <summary>
/// Four send targets: self, one peer, broadcast or multicast.
/// </summary>
public enum OscSendMode
{
    UnicastToSelf, 
    Unicast,
    Broadcast,
    Multicast,
}
