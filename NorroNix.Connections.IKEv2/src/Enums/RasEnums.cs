namespace NorroNix.Connections.IKEv2.Ras.Enums;

// The ras.h values this app reads or sets; the other members of each list are left out.

public enum RasConnectionState
{
    Connected = 0x2000,
    Disconnected = 0x2001
}

public enum RasConnectionSubState
{
}

public enum RasStatusCode
{
    Success = 0,
    InvalidHandle = 6,
    BufferTooSmall = 603
}

public enum RasPhoneBookType
{
    User = 0,
    AllUsers = 1
}

public enum RasTunnelEndpointType
{
}

[Flags]
public enum RASCM
{
}

[Flags]
public enum RDEOPT
{
}

[Flags]
public enum RASEO
{
    RemoteDefaultGateway = 0x10,
    RequireDataEncryption = 0x1000,
    RequireEAP = 0x20000,
    RequireMsCHAP2 = 0x20000000
}

[Flags]
public enum RASEO2
{
}

[Flags]
public enum RASNP
{
    Ip = 0x4,
    Ipv6 = 0x8
}

/// <summary>
/// RasConnectionNotification events.
/// </summary>
[Flags]
public enum RASCN
{
    Connection = 0x1,
    Disconnection = 0x2
}

public enum RasFramingProtocol
{
    Ppp = 0x1
}

public enum RasDialMode
{
}

public enum RasEntryType
{
    Vpn = 2
}

public enum RasEncryptionType
{
    RequireMax = 2
}

public enum RasVpnStrategy
{
    Ikev2Only = 7
}
