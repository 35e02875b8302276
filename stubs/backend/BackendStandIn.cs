// Stand-in for the NorroNix service backend (<service>.norronix.com, the WireGuard register API, the in-tunnel
// tracker stats, the update feed and download, the short-link service). It works from in-memory state and answers
// unpaid: only a test's own in-process call (or a code a test registered) makes an account premium.
using System.Buffers.Text;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NorroNix.Backend;

/// <summary>A tunnel registration made through POST /v1/register on the register port.</summary>
public record Registration(string Email, string PublicKey, string Profile, string Address, string ServerKey);

public sealed partial class BackendStandIn
{
    public const string Address = "127.0.0.1";
    public const int HttpsPort = 443, RegisterPort = 14551, TrackerPort = 8100;
    public const string TrackerStatsUrl = "http://127.0.0.1:8100/v1/trackers/stats";
    public const string RootSubject = "CN=NorroNix Root CA";

    public static readonly string[] HostNames = "user server promotions shop hermes breach bndw new_api api service1 atlasapi atlasapiv2 v4api atlasbackend traps downloads"
        .Split(' ').Select(s => s + ".norronix.com").Append("firebasedynamiclinks.googleapis.com").ToArray();

    private static readonly object StartLock = new();
    private static BackendStandIn? _instance;

    private readonly SemaphoreSlim _gate = new(1, 1);

    private BackendStandIn()
    {
        var certificate = MakeCertificate();
        var builder = WebApplication.CreateBuilder();
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(k =>
        {
            k.Listen(IPAddress.Loopback, HttpsPort, o => o.UseHttps(certificate));
            k.Listen(IPAddress.Loopback, RegisterPort, o => o.UseHttps(certificate));
            k.Listen(IPAddress.Loopback, TrackerPort);
        });
        App = builder.Build();
        MapEndpoints();
    }

    internal WebApplication App { get; }

    /// <summary>Starts the stand-in once per process and returns that running instance.</summary>
    public static BackendStandIn Start()
    {
        lock (StartLock)
        {
            if (_instance is null)
            {
                var standIn = new BackendStandIn();
                standIn.App.StartAsync().GetAwaiter().GetResult();
                _instance = standIn;
            }

            return _instance;
        }
    }

    public void MakePremium(string email, int days = 365) => Locked(() => Acct(email).PremiumUntil = DateTime.UtcNow.AddDays(days));

    public void AddPromoCode(string code, int days = 30) => Locked(() => _promoCodes[code] = days);

    public void AddBreach(string email, string title, params string[] dataClasses) => Locked(() =>
    {
        var list = _breaches.TryGetValue(Norm(email), out var l) ? l : _breaches[Norm(email)] = [];
        list.Add(new Breach { Id = ++_ids, Title = title, Classes = dataClasses });
    });

    public void SetLatestVersion(string version, byte[] installer) => Locked(() => (_latestVersion, _installer) = (version, installer));

    public void AddTrackers(string domain, int count, bool blocked) => Locked(() =>
    {
        var stats = blocked ? _blocked : _detected;
        stats[domain] = (stats.GetValueOrDefault(domain).Count + count, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
    });

    public void ExpireSession(string email) => Locked(() =>
    {
        foreach (var jwt in _sessions.Where(s => s.Value.A.Email == Norm(email)).Select(s => s.Key).ToList())
        {
            _sessions.Remove(jwt);
        }
    });

    /// <summary>The last sign-in code issued for the e-mail, or null.</summary>
    public string? CodeFor(string email) => Locked(() => _accounts.GetValueOrDefault(Norm(email))?.Code);

    public IReadOnlyList<JsonObject> HermesEvents() => Locked(() => _events.ToList());

    public IReadOnlyList<Registration> Registrations() => Locked(() => _registrations.ToList());

    /// <summary>A session JWT for the e-mail (the account is made if new), valid for the given days.</summary>
    public string IssueJwt(string email, double days = 30) => Locked(() => Jwt(Acct(email), days));

    private T Locked<T>(Func<T> action)
    {
        _gate.Wait();
        try
        {
            return action();
        }
        finally
        {
            _gate.Release();
        }
    }

    private void Locked(Action action) => Locked(() => { action(); return 0; });

    /// <summary>
    /// Reuses the root kept (with its key) in the CurrentUser My store or makes it, trusts it in the CurrentUser Root
    /// store, where the client's pinning looks, and signs a fresh leaf naming every host and 127.0.0.1.
    /// </summary>
    private static X509Certificate2 MakeCertificate()
    {
        using var my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        my.Open(OpenFlags.ReadWrite);
        var root = my.Certificates.FirstOrDefault(c => c.Subject == RootSubject && c.HasPrivateKey && c.NotAfter > DateTime.Now.AddYears(2));
        if (root is null)
        {
            var request = new CertificateRequest(RootSubject, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            root = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(10));
            my.Add(root);
        }

        using var trusted = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        trusted.Open(OpenFlags.ReadWrite);
        // The client takes the first root whose issuer names "NorroNix Root CA", so older ones go.
        foreach (var old in trusted.Certificates.Where(c => c.Issuer.Contains("NorroNix Root CA") && c.Thumbprint != root.Thumbprint))
        {
            trusted.Remove(old);
        }

        if (trusted.Certificates.Find(X509FindType.FindByThumbprint, root.Thumbprint, false).Count == 0)
        {
            trusted.Add(X509CertificateLoader.LoadCertificate(root.RawData));
        }

        var key = RSA.Create(2048);
        var leaf = new CertificateRequest("CN=NorroNix backend stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        foreach (var host in HostNames)
        {
            names.AddDnsName(host);
        }

        names.AddIpAddress(IPAddress.Loopback);
        leaf.CertificateExtensions.Add(names.Build());
        leaf.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        leaf.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        leaf.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        leaf.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(root, true, false));
        return leaf.Create(root, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1), RandomNumberGenerator.GetBytes(16)).CopyWithPrivateKey(key);
    }

    private static string Hex(int bytes) => Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(bytes));

    private static string Norm(string email) => email.Trim().ToLowerInvariant();

    /// <summary>Serializes at once (inside the lock), with the names as written.</summary>
    private static IResult Json(object body, int status = 200) =>
        Results.Content(JsonSerializer.Serialize(body), "application/json", Encoding.UTF8, status);

    private static IResult Ok(object? body = null) => Json(body ?? new { });

    private static IResult Err(int status, string message) => Json(new { error = new { message } }, status);

    private static IResult Unauthorized() => Err(401, "Invalid or expired session.");

    /// <summary>An HS256 JWT with sub = user uuid and exp, kept as a live session until logout, renewal or expiry.</summary>
    private string Jwt(Account account, double days)
    {
        var expires = DateTime.UtcNow.AddDays(days);
        var head = Base64Url.EncodeToString("""{"alg":"HS256","typ":"JWT"}"""u8);
        var body = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(new
        {
            sub = account.Uuid,
            email = account.Email,
            jti = Hex(8),
            iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            exp = new DateTimeOffset(expires).ToUnixTimeSeconds(),
        }));
        var jwt = $"{head}.{body}.{Base64Url.EncodeToString(HMACSHA256.HashData(_jwtKey, Encoding.ASCII.GetBytes(head + "." + body)))}";
        _sessions[jwt] = (account, expires);
        return jwt;
    }
}
