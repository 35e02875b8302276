namespace NorroNix.Persistence.Dto;

/// <summary>
/// A stored setting or value: the CustomDataName member and the value as text.
/// </summary>
public class CustomData
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }
}
