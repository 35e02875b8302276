/*
 * Only two states. Disconnected is 0, so a default-initialized status reads as disconnected.
 */
namespace NorroNix.Domain.Enums
{
    public enum VpnStatus
    {
        Disconnected,

        Connected,
    }
}
