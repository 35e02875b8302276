/*
 * Holds a named action record keyed by an integer Id.
 */
namespace NorroNix.Persistence.Dto;

public class OneTimeAction
{
    public int Id { get; set; }
    public string Name { get; set; }
}
