namespace NorroNix.Connections.Data.Dto;

/// <summary>
/// Description: User service group information.
/// E.g. premium/free/streaming/standard etc.
/// </summary>
internal class GroupInfo
{
    /// <summary>
    /// Lower-case code that GroupTypeFromCode maps to a GroupType.
    /// </summary>
    public string Code { get; set; }
    public int Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Ids of the servers in this group.
    /// </summary>
    public IList<int> Servers { get; set; }
}
