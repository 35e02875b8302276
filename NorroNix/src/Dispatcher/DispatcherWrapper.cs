/*
 * Runs actions on the current WPF application's dispatcher at a chosen priority, either awaiting
 * completion or blocking the caller until the action finishes.
 */
namespace NorroNix.Dispatcher;

using System;
using System.Threading.Tasks;
using System.Windows.Threading;

internal class DispatcherWrapper : IDispatcher
{
    public async Task InvokeAsync(Action action, DispatcherPriority priority)
    {
        await System.Windows.Application.Current.Dispatcher.InvokeAsync(action, priority);
    }

    public void Invoke(Action action, DispatcherPriority priority)
    {
        System.Windows.Application.Current.Dispatcher.Invoke(action, priority);
    }
}
