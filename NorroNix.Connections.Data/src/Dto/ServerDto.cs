namespace NorroNix.Connections.Data.Dto;

/// <summary>
/// Description: Server response state.
/// Id - Unique server id of the server.
/// Location id - Id of server's location.
/// Active - Is server active or not? True: Active False: Temporary/Permanently disabled.
/// </summary>
internal class ServerDto
{
    public int Id { get; set; }
    public int LocationId { get; set; }
    public bool Active { get; set; }
}
