/*
 * Base class for the view models here; both lifecycle hooks complete immediately with true unless
 * a subclass overrides them.
 */
using System.Threading.Tasks;

namespace NorroNix.ViewModels.Base;

public abstract class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase, IViewModel
{
    public virtual Task<bool> Initialize()
    {
        return Task.FromResult(true);
    }

    public virtual Task<bool> LoadContentAsync()
    {
        return Task.FromResult(true);
    }
}
