/*
 * Three profiles. SafeBrowsePlusBlock is 0 and is the default value.
 */
namespace NorroNix.Domain.Enums
{
    public enum VpnProfile
    {
        SafeBrowsePlusBlock,

        SafeBrowsePlusDetect,

        Ip
    }
}
