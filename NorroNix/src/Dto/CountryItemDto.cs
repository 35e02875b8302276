using System.Collections.ObjectModel;
using PropertyChanged;

namespace NorroNix.Dto;

/// <summary>
/// A country of a server list with its servers; IsCountriesVisible is set when it has more than one.
/// </summary>
[AddINotifyPropertyChangedInterface]
public class CountryItemDto
{
    public string CountryIsoCode { get; set; }
    public string CountryName { get; set; }
    public bool IsCountriesVisible { get; set; }
    public ObservableCollection<ServerItemDto> Servers { get; set; }
}
