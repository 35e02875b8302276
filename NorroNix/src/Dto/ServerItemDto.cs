/*
 * Holds the display state and commands for one server row in the lists. FullServerName is derived
 * from three of the stored names instead of being set.
 */
using System.Windows.Input;
using NorroNix.Domain.Enums;
using NorroNix.Enums;
using PropertyChanged;

namespace NorroNix.Dto;

/// <summary>
/// One server row of the lists. It is changed in place (state, pause, times), so Fody makes every
/// property notify.
/// </summary>
[AddINotifyPropertyChangedInterface]
public class ServerItemDto
{
    public int Id { get; set; }
    public int LocationId { get; set; }
    public string CountryIsoCode { get; set; }
    public string CityName { get; set; }
    public string ServerName { get; set; }
    public string ServerCountryCodeName { get; set; }
    public string ServerCountryName { get; set; }
    /// <summary>
    /// Joins the parts with spaces. "Spain", "Madrid" and "#12" give "Spain Madrid #12", and a null
    /// ServerName leaves a trailing space.
    /// </summary>
    public string FullServerName => $"{ServerCountryName} {CityName} {ServerName}";
    public string Continent { get; set; }
    public GroupType GroupType { get; set; }
    public bool IsAvailable { get; set; }
    public bool IsPremium { get; set; }
    public bool IsPremiumPathVisible { get; set; }
    public bool IsStreamingIconVisible { get; set; }
    public bool IsTenGbps { get; set; }
    public ButtonState ConnectionState { get; set; }
    public bool IsPaused { get; set; }
    public string ActiveTime { get; set; }
    public string PauseTime { get; set; }
    /// <summary>
    /// The three commands are set from outside; this class never creates them.
    /// </summary>
    public ICommand ConnectServerCommand { get; set; }
    public ICommand PauseConnectionCommand { get; set; }
    public ICommand ResumeConnectionCommand { get; set; }
}
