/*
 * Describes one service of an account: code, id, creation and expiry times, metadata.
 */
namespace NorroNix.Connections.Data.Dto;

internal class Service
{
    public string Code { get; set; }
    public DateTime Created { get; set; }
    public DateTime Expires { get; set; }
    public int Id { get; set; }
    public Metadata Meta { get; set; }
}
