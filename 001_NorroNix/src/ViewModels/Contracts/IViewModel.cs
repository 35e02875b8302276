using System.ComponentModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;

namespace NorroNix.ViewModels.Contracts
{
    /// <summary>
    /// ICleanup lets a view model unregister its handlers when it is discarded.
    /// </summary>
    public interface IViewModel : INotifyPropertyChanged, ICleanup
    {
        /// <summary>
        /// The result reports whether loading succeeded.
        /// </summary>
        Task<bool> LoadContentAsync();
    }
}
