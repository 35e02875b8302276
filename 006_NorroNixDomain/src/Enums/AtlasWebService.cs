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
        
        Bndw
    }
}
