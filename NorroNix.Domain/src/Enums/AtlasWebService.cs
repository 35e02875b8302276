namespace NorroNix.Domain.Enums
{
    /// <summary>
    /// Backend service areas used when routing requests.
    /// </summary>
    public enum AtlasWebService
    {
        User,

        Server,

        Promotions,

        Shop,
        
        Hermes,

        Breach,
        
        Bndw,

        /// <summary>
        /// The member name, lower case, is the host's first label, so new_api keeps its underscore.
        /// </summary>
        New_API,

        Api,

        Service1,

        AtlasApi,

        AtlasApiV2,

        V4Api,

        AtlasBackend,

        Traps
    }
}
