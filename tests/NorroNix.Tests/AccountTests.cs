/*
 * Integration tests that run the whole app, built by TestApp.Create over a data folder, against
 * BackendStandIn. Each test builds an app with App(), drives it through the message bus or its
 * services, and waits for published messages with Record and First. It then checks repositories
 * and backend answers. Tests that need a restart build two apps over one folder and dispose the
 * first before building the second. App() clears the static user details each time, so the second
 * app reads them from storage.
 */
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.DependencyInjection;
using NorroNix.Backend;
using NorroNix.Connections.Data;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using PersistedServer = NorroNix.Persistence.Dto.ServerDto;
using UserDetails = NorroNix.Persistence.Dto.UserDetails;

namespace NorroNix.Tests;

/// <summary>
/// Sign-in, staying signed in, sign-out, launch URI and the server list against the backend stand-in.
/// </summary>
public class AccountTests
{
    /// <summary>
    /// xUnit builds a new instance of this class for each test, so Start runs once per test.
    /// </summary>
    private readonly BackendStandIn _backend = BackendStandIn.Start();

    /// <summary>
    /// A fresh address per call keeps tests from sharing a backend account.
    /// </summary>
    private static string NewEmail() => $"{Guid.NewGuid():N}@example.com";

    /// <summary>
    /// The app over the data folder, as after a process start (the user details' static copy is cleared).
    /// </summary>
    private static ServiceProvider App(string folder = null)
    {
        // The type and field are found by name through reflection. If either is renamed, the
        // null-forgiving lookups make this line throw NullReferenceException.
        typeof(DataModule).Assembly.GetType("NorroNix.Connections.Data.UserDetailsQueryService")!
            .GetField("_userDetails", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        return TestApp.Create(dataFolder: folder);
    }

    private async Task SignIn(IServiceProvider app, string email)
    {
        // The recorder is created before the commands, so a SignInSuccess published while they run
        // is not missed.
        var signedIn = app.Record<SignInSuccess>();
        await app.Bus().HandleAsync(new SendLinkingEmail { Email = email });
        // The verification code is read from BackendStandIn for this email, as a user would read
        // it from the email.
        await app.Bus().HandleAsync(new VerifyCodeCommand(_backend.CodeFor(email)));
        await signedIn.First();
    }

    private static async Task<UserDetailsDto> StoredUser(IServiceProvider app)
    {
        // Waiting for UserDetailsChanged ensures the fetched details have been published before
        // the caller goes on.
        var changed = app.Record<UserDetailsChanged>();
        var user = await app.Get<IUserDetailsQueryService>().GetUserDetailsAsync();
        await changed.First();
        return user;
    }

    [Fact]
    public async Task Sign_in_with_the_emailed_code_stores_the_token_encrypted_and_reads_the_user()
    {
        using var app = App();
        var email = NewEmail();
        var sent = app.Record<EmailSent>();
        var failed = app.Record<SignInFailed>();

        await app.Bus().HandleAsync(new SendLinkingEmail { Email = email });
        await sent.First();
        // A wrong code must end in SignInFailed before the real sign-in succeeds with the correct
        // code.
        await app.Bus().HandleAsync(new VerifyCodeCommand(new string('0', 40)));
        await failed.First();
        await SignIn(app, email);

        var jwt = await app.Get<IAuthorizationService>().GetTokenAsync(default);
        var stored = (await app.Get<IRepository<AccountAuthorizationDetails>>().GetAsync()).Single();
        // The stored token must differ from the plain token yet decrypt back to it, which shows it
        // is stored encrypted.
        Assert.NotEqual(jwt, stored.Jwt);
        Assert.Equal(jwt, stored.Jwt.Decrypt());
        var user = await app.Get<IUserDetailsQueryService>().GetUserDetailsAsync();
        Assert.Equal((email, UserGroupType.Free, 1), (user.Email, user.GroupType, user.GroupId));
        Assert.True(Guid.TryParse(user.Guid, out _));
        // Called directly, the service throws for a blank email, while the bus path in the next
        // test reports a failure message instead.
        await Assert.ThrowsAsync<ArgumentException>(() => app.Get<ILogInService>().SendVerificationEmailAsync(" ", false));
    }

    [Fact]
    public async Task An_empty_email_ends_in_EmailSendingFailed_without_a_request()
    {
        using var app = App();
        var failed = app.Record<EmailSendingFailed>();

        await app.Bus().HandleAsync(new SendLinkingEmail { Email = "" });

        // The stand-in would answer a sent request with "Invalid email.".
        Assert.StartsWith("Email should not be null or empty", (await failed.First()).Error);
    }

    [Fact]
    public async Task A_restarted_app_keeps_the_session_and_renews_a_token_near_expiry()
    {
        var folder = TestApp.NewDataFolder();
        var email = NewEmail();
        string guid;
        using (var first = App(folder))
        {
            await SignIn(first, email);
            guid = (await StoredUser(first)).Guid;
            // The test name calls the token issued with 3 near expiry. It is stored before the
            // first app is disposed, so the second app starts with it.
            await first.Get<IAuthorizationService>().UpdateTokenAsync(_backend.IssueJwt(email, 3));
        }

        using var app = App(folder);
        // The old token is read before GetTokenAsync, which renews it.
        var old = (await app.Get<IRepository<AccountAuthorizationDetails>>().GetAsync()).Single().Jwt.Decrypt();
        var renewed = await app.Get<IAuthorizationService>().GetTokenAsync(default);
        var user = await app.Get<IUserDetailsQueryService>().GetUserDetailsAsync();

        Assert.Equal((guid, UserGroupType.Free), (user.Guid, user.GroupType));
        // Renewal must produce a new token. A second call must return that same token, and the
        // backend must refuse the old one.
        Assert.NotEqual(old, renewed);
        Assert.Equal(renewed, await app.Get<IAuthorizationService>().GetTokenAsync(default));
        Assert.Equal(HttpStatusCode.Unauthorized, (await UserResponse(app, old)).StatusCode);
    }

    [Fact]
    public async Task Sign_out_logs_out_at_the_backend_and_clears_the_stored_session()
    {
        using var app = App();
        var email = NewEmail();
        await SignIn(app, email);
        await StoredUser(app);
        var jwt = await app.Get<IAuthorizationService>().GetTokenAsync(default);
        var signedOut = app.Record<UserSignedOut>();

        await app.Bus().HandleAsync(new SignOutUser());

        await signedOut.First();
        Assert.Equal(HttpStatusCode.Unauthorized, (await UserResponse(app, jwt)).StatusCode);
        Assert.Empty(await app.Get<IRepository<AccountAuthorizationDetails>>().GetAsync());
        Assert.Empty(await app.Get<IRepository<UserDetails>>().GetAsync());
    }

    [Fact]
    public async Task A_session_the_backend_refuses_signs_the_user_out()
    {
        var folder = TestApp.NewDataFolder();
        var email = NewEmail();
        using (var first = App(folder))
        {
            await SignIn(first, email);
        }

        // The backend ends the session while no app runs, so the restarted app meets a refused
        // session.
        _backend.ExpireSession(email);
        using var app = App(folder);
        var signedOut = app.Record<UserSignedOut>();

        // The forced fetch returns null and also signs the user out, as the following lines check.
        Assert.Null(await app.Get<IUserDetailsQueryService>().ForceGetUserDetailsAsync(default));

        await signedOut.First();
        Assert.Empty(await app.Get<IRepository<AccountAuthorizationDetails>>().GetAsync());
    }

    [Fact]
    public async Task An_expired_token_that_cannot_be_renewed_ends_the_session()
    {
        using var app = App();
        var email = NewEmail();
        await SignIn(app, email);
        var signedOut = app.Record<UserSignedOut>();
        // Per the test name, a token issued with -1 is already expired and cannot be renewed.
        // GetTokenAsync then returns an empty string and ends the session.
        await app.Get<IAuthorizationService>().UpdateTokenAsync(_backend.IssueJwt(email, -1));

        Assert.Equal("", await app.Get<IAuthorizationService>().GetTokenAsync(default));

        await signedOut.First();
        Assert.Empty(await app.Get<IRepository<AccountAuthorizationDetails>>().GetAsync());
    }

    [Fact]
    public async Task A_plain_stored_token_is_read_and_stored_again_encrypted()
    {
        using var app = App();
        var jwt = _backend.IssueJwt(NewEmail());
        var accounts = app.Get<IRepository<AccountAuthorizationDetails>>();
        // A plain token is written straight into the repository. After the first read, it must be
        // stored encrypted.
        await accounts.CreateAsync(new AccountAuthorizationDetails { Guid = Guid.NewGuid().ToString(), Jwt = jwt });

        Assert.Equal(jwt, await app.Get<IAuthorizationService>().GetTokenAsync(default));

        Assert.Equal(jwt, (await accounts.GetAsync()).Single().Jwt.Decrypt());
    }

    [Fact]
    public async Task A_launch_uri_with_a_token_signs_in_and_one_without_does_nothing()
    {
        using var app = App();
        var email = NewEmail();
        var signedIn = app.Record<SignInSuccess>();
        var failed = app.Record<SignInFailed>();

        // The URI without a token must publish neither success nor failure, so the failure
        // recorder stays empty.
        await app.Bus().HandleAsync(new CheckForLaunchUriAction("norronix://open"));
        await app.Bus().HandleAsync(new CheckForLaunchUriAction("norronix://login?token=" + _backend.IssueJwt(email)));

        await signedIn.First();
        Assert.Empty(failed.Messages);
        Assert.Equal(email, (await app.Get<IUserDetailsQueryService>().GetUserDetailsAsync()).Email);
    }

    [Fact]
    public async Task The_server_list_is_grouped_cached_and_reported_when_it_changes()
    {
        using var app = App();
        var query = app.Get<IServerQueryService>();

        var servers = await query.GetServersAsync();

        // One entry per server and group, the standard group left out.
        Assert.Equal(11, servers.Count);
        Assert.DoesNotContain(servers, s => s.Type == GroupType.Standard);
        Assert.Equal(new[] { GroupType.Streaming, GroupType.Premium, GroupType.MultiHop },
            servers.Where(s => s.Id == 2).Select(s => s.Type));
        Assert.Contains(servers, s => s.Id == 6 && s.Type == GroupType.TenGbPs && s.Name == "New York");
        var rows = app.Get<IRepository<PersistedServer>>();
        Assert.Equal(13, (await rows.GetAsync()).Count);

        var updated = app.Record<ServersUpdated>();
        // Deleting one stored row makes the next query return one entry fewer and publishes
        // ServersUpdated.
        await rows.RemoveAsync((await rows.GetAsync())[0]);
        Assert.Equal(10, (await query.GetServersAsync()).Count);
        Assert.Equal(13, (await updated.First()).Servers.Count);
    }

    [Fact]
    public async Task The_best_and_the_chosen_server_come_with_the_users_vpn_credentials()
    {
        using var app = App();
        await SignIn(app, NewEmail());
        var query = app.Get<IServerQueryService>();
        var free = (await query.GetServersAsync()).First(s => s.Type == GroupType.Free);

        var best = await query.GetBestConnectionInfoAsync(free.GroupId, default);
        var chosen = await query.GetConnectionInfoAsync(free.GroupId, 3, default);

        // Both answers must carry the same user credentials, whose name prefix and password length
        // are checked below.
        Assert.Equal((1, "127.0.0.1", "Frankfurt"), (best.ServerId, best.ServerIp, best.ServerName));
        Assert.Equal((3, "127.0.0.1", "New York"), (chosen.ServerId, chosen.ServerIp, chosen.ServerName));
        Assert.StartsWith("nx", best.Credentials.UserName);
        Assert.Equal(24, best.Credentials.Password.Length);
        Assert.Equal(best.Credentials.UserName, chosen.Credentials.UserName);
    }

    [Fact]
    public async Task The_stand_in_is_trusted_and_pinning_takes_its_certificate_only_for_its_names()
    {
        using var app = App();
        var pinning = app.Get<ICertificatePinningService>();
        var errors = SslPolicyErrors.RemoteCertificateNotAvailable;
        bool foreign = true, ours = false;
        using var tcp = new TcpClient(BackendStandIn.Address, BackendStandIn.HttpsPort);
        // The callback records the policy errors and both pinning decisions, then returns true.
        // The handshake finishes whatever pinning decides, so the assertion can compare all three.
        using var tls = new SslStream(tcp.GetStream(), false, (_, c, chain, e) =>
        {
            errors = e;
            foreign = pinning.PinPublicKeyHttp(new HttpRequestMessage(HttpMethod.Get, "https://api.example.com/"), (X509Certificate2)c, chain, e);
            ours = pinning.PinPublicKeyHttp(new HttpRequestMessage(HttpMethod.Get, "https://new_api.norronix.com/"), (X509Certificate2)c, chain, e);
            return true;
        });

        await tls.AuthenticateAsClientAsync("api.norronix.com");

        // None means the system chain check accepted the certificate. Pinning must refuse it for
        // the foreign host and accept it for its own host.
        Assert.Equal((SslPolicyErrors.None, false, true), (errors, foreign, ours));
    }

    /// <summary>
    /// Sends a GET for the user with the given bearer token, to check whether the backend still
    /// accepts that token.
    /// </summary>
    private static Task<HttpResponseMessage> UserResponse(IServiceProvider app, string jwt) =>
        app.Get<IAtlasHttpMessageHandler>().SendAsync(new AtlasHttpRequest(AtlasWebService.Service1, HttpMethod.Get, "/v3/user") { Bearer = jwt });
}
