/*
 * View model whose only added member is a settable RetryCommand.
 */
using NorroNix.ViewModels.Base;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts;

public interface IRetryViewModel : IViewModel
{
    ICommand RetryCommand { get; set; }
}
