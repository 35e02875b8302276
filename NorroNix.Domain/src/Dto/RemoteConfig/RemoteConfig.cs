/*
 * Groups remote settings: a minimum supported version kept as a string, plus data-cap and
 * notification sections.
 */
namespace NorroNix.Domain.Dto.RemoteConfig
{
    public class RemoteConfig
    {
        public string MinimumSupportedVersion { get; set; }

        public DataCap DataCapInfo { get; set; }

        public Notifications Notifications { get; set; }
    }
}
