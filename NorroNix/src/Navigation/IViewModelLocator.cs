/*
 * Looks up view models either by compile-time type or by a ViewModelEnum value chosen at run time.
 */
using NorroNix.Domain.Enums;
using NorroNix.ViewModels.Base;

namespace NorroNix.Navigation
{
    public interface IViewModelLocator
    {
        public T GetViewModel<T>() where T : IViewModel;

        public IViewModel GetViewModel(ViewModelEnum viewModelEnum);
    }
}
