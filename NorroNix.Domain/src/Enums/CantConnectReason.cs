/*
 * Enumerates reasons a connection attempt can fail, with implicit values starting at 0
 * (NoUserInformation) in declaration order. Inserting a member anywhere but the end shifts every
 * later value, including ServersListIsEmpty at 19.
 */
namespace NorroNix.Domain.Enums
{
    public enum CantConnectReason
    {
        NoUserInformation,

        NoServerInformation,

        NoConnectionEstablished,

        Ras,

        OtherVpnConnected,
        
        Unknown,

        RootCertificateMissing,
        
        LostConnectionWithServer,

        FailedToCreateWireGuardTunnel,
        
        InitialPingFailed,

        FailedToCreateWireGuardConfiguration,

        MissingIp,

        MissingCredential,

        ConnectError,

        /// <summary>
        /// The user cancelled the other-VPN prompt; no dialog follows.
        /// </summary>
        TunnelDiverged,

        KillSwitch,

        Cancelled,

        UnableToCreateKs,

        ServersListIsEmpty,
    }
}
