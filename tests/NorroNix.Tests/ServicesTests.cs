using NorroNix.Backend;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;

namespace NorroNix.Tests;

public class ServicesTests
{
    [Fact]
    public async Task Breach_monitor()
    {
        var backend = BackendStandIn.Start();
        using var app = TestApp.Create();
        var email = $"breach-{Guid.NewGuid():N}@example.com";
        Assert.True((await app.Get<IAuthorizationService>().UpgradeJwtAsync(backend.IssueJwt(email))).IsSuccess);
        var added = app.Record<BreachEmailAdded>();
        await app.Bus().HandleAsync(new UserAddedBreachEmail(email));
        await added.First();
    }
}
