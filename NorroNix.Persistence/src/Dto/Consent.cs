namespace NorroNix.Persistence.Dto;

/// <summary>
/// A consent the user gave or refused, by name.
/// </summary>
public class Consent
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool Value { get; set; }
}
