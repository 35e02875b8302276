/*
 * Holds one integer usage limit, named in megabytes.
 */
namespace NorroNix.Domain.Dto.RemoteConfig
{
    public class DataCap
    {
        public int UsageLimitMb { get; set; }
    }
}
