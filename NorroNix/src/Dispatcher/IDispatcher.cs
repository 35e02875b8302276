/*
 * Wraps UI-thread dispatch; InvokeAsync defaults to Normal priority, while Invoke makes the caller
 * pass one.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace NorroNix.Dispatcher;

public interface IDispatcher
{
    Task InvokeAsync(Action action, DispatcherPriority priority = DispatcherPriority.Normal);
    void Invoke(Action action, DispatcherPriority priority);
}
