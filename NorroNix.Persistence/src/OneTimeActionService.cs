/*
 * Records named actions as done by the mere presence of a OneTimeAction row with that name,
 * holding no other state. The completion check scans all rows for the name, setting inserts a row
 * only after that check finds none, and removing deletes the first matching row if there is one.
 */
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Persistence.Dto;

namespace NorroNix.Persistence;

internal class OneTimeActionService : IOneTimeActionService
{
    private readonly IRepository<OneTimeAction> _repository;

    public OneTimeActionService(IRepository<OneTimeAction> repository)
    {
        _repository = repository;
    }

    public async Task<bool> GetIsActionCompletedAsync(string actionName)
    {
        var actions = await _repository.GetAsync();

        // A null row list counts as not completed.
        return actions?.Any(s => s.Name == actionName) ?? false;
    }

    public async Task RemoveActionAsync(string actionName)
    {
        var actions = await _repository.GetAsync();
        var action = actions?.FirstOrDefault(s => s.Name == actionName);

        if (action is not null)
        {
            await _repository.RemoveAsync(action);
        }
    }

    /// <summary>
    /// Inserts only when no row has this name, so RemoveActionAsync, which removes the first one,
    /// leaves the action not completed.
    /// </summary>
    public async Task SetActionCompletedAsync(string actionName)
    {
        if (await GetIsActionCompletedAsync(actionName))
        {
            return;
        }

        var action = new OneTimeAction
        {
            Name = actionName
        };

        await _repository.CreateAsync(action);
    }
}
