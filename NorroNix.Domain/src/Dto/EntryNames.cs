namespace NorroNix.Domain.Dto
{
    public static class EntryNames
    {
        /// <summary>
        /// The name is crucial as it is also used in windows api through registry to determine, whether the VPN
        /// is connected or not. Changing the name may need changing of the VPN status monitoring logic.
        /// </summary>
        public const string NorroNixIkev2EntryName = "NorroNix IKEv2 Connection";

        /// <summary>
        /// Name of service that runs electra executable that establishes WireGuard connection.
        /// </summary>
        public const string ElectraService = "NorroNixElectra";
    }
}
