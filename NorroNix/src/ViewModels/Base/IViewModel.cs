/*
 * Base view model contract: property-change notification plus two async steps, Initialize and
 * LoadContentAsync, each returning a bool.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace NorroNix.ViewModels.Base;

public interface IViewModel : INotifyPropertyChanged
{
    Task<bool> Initialize();
    Task<bool> LoadContentAsync();
}
