/*
 * Domain name choices. NorroNix is first, so it is the default value 0.
 */
namespace NorroNix.Domain.Enums
{
    public enum DomainName
    {
        NorroNix,

        Ospylac,

        Sedirepseh,

        Speedyth,

        Klcknerrip,

        Gracarno,

        Demeadow,
    }
}
