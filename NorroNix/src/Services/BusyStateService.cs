/*
 * Shows or clears the application-wide wait cursor by setting Mouse.OverrideCursor through the
 * dispatcher, so callers on any thread can use it. Setting it to null restores each element's own
 * cursor, and both calls queue at DataBind priority and return the dispatcher's task.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Dispatcher;

namespace NorroNix.Services;

internal class BusyStateService : IBusyStateService
{
    private readonly IDispatcher _dispatcher;

    public BusyStateService(IDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public Task ResetBusyStateAsync()
    {
        return _dispatcher.InvokeAsync(() => Mouse.OverrideCursor = null, System.Windows.Threading.DispatcherPriority.DataBind);
    }

    public Task SetBusyStateAsync()
    {
        return _dispatcher.InvokeAsync(() => Mouse.OverrideCursor = Cursors.Wait, System.Windows.Threading.DispatcherPriority.DataBind);
    }
}
