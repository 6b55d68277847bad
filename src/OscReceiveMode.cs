/// <summary>
/// Two receive modes: unicast with broadcast, optionally with multicast added.
/// </summary>
public enum OscReceiveMode
{
    UnicastBroadcast,            
    UnicastBroadcastMulticast,
}
