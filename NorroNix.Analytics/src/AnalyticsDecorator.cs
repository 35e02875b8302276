/*
 * Fans each analytics call out to every other registered IAnalyticsService implementation, which
 * it resolves from the service provider on each call. All four methods follow the same path:
 * resolve and filter the services, return a completed task if none remain, start each call in
 * turn, then return a single task that waits for them all.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Analytics;

internal class AnalyticsDecorator : IAnalyticsService
{
    private readonly IServiceProvider _serviceProvider;

    public AnalyticsDecorator(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public Task BeginSessionAsync()
    {
        // Services are resolved on every call, not cached. The exact-type filter drops decorator
        // instances from the resolved set, because calling them would make this method call itself
        // again without end.
        var services = _serviceProvider.GetServices<IAnalyticsService>()
            .Where(s => s.GetType() != typeof(AnalyticsDecorator))
            .ToList();

        // With nothing but the decorator registered, the call does nothing and finishes at once.
        if (services.Count == 0)
        {
            return Task.CompletedTask;
        }

        var tasks = new Task[services.Count];
        var i = 0;
        foreach (var service in services)
        {
            tasks[i] = service.BeginSessionAsync();
            i++;
        }

        // If any call faults asynchronously, the combined task faults with those exceptions after
        // the rest finish. A call that throws synchronously stops the loop before the later
        // services are started.
        return Task.WhenAll(tasks);
    }

    public Task EndSessionAsync()
    {
        var services = _serviceProvider.GetServices<IAnalyticsService>()
            .Where(s => s.GetType() != typeof(AnalyticsDecorator))
            .ToList();

        if (services.Count == 0)
        {
            return Task.CompletedTask;
        }

        var tasks = new Task[services.Count];
        var i = 0;
        foreach (var service in services)
        {
            tasks[i] = service.EndSessionAsync();
            i++;
        }

        return Task.WhenAll(tasks);
    }

    public Task RecordEvent(AnalyticsEvent analyticsEvent)
    {
        var services = _serviceProvider.GetServices<IAnalyticsService>()
            .Where(s => s.GetType() != typeof(AnalyticsDecorator))
            .ToList();

        if (services.Count == 0)
        {
            return Task.CompletedTask;
        }

        var tasks = new Task[services.Count];
        var i = 0;
        foreach (var service in services)
        {
            // Each sink receives the same event instance.
            tasks[i] = service.RecordEvent(analyticsEvent);
            i++;
        }

        return Task.WhenAll(tasks);
    }

    public Task RecordExceptionAsync(Exception exception)
    {
        var services = _serviceProvider.GetServices<IAnalyticsService>()
            .Where(s => s.GetType() != typeof(AnalyticsDecorator))
            .ToList();

        if (services.Count == 0)
        {
            return Task.CompletedTask;
        }

        var tasks = new Task[services.Count];
        var i = 0;
        foreach (var service in services)
        {
            tasks[i] = service.RecordExceptionAsync(exception);
            i++;
        }

        return Task.WhenAll(tasks);
    }
}
