namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// The body the backend sends with an error status.
    /// </summary>
    public class AtlasHttpErrorResponse
    {
        public AtlasHttpError Error { get; set; }
    }

    public class AtlasHttpError
    {
        public string Message { get; set; }
    }
}
