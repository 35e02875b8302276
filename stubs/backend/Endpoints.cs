// Stand-in for the NorroNix service backend: its state and the endpoints the client calls (snake_case bodies,
// every error as {"error":{"message":...}}).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace NorroNix.Backend;

public sealed partial class BackendStandIn
{
    /// <summary>
    /// Keeps accounts, codes, sessions, registrations and tracker counts in memory only, so every
    /// account is gone once the process ends. Every endpoint runs one request at a time under the
    /// same gate that the test-facing methods take. Sign-in passes through one-use tokens: join
    /// issues a code, the code gives a "verified" token, confirm turns that into a "confirmed"
    /// token, and upgrade_identity turns that into a session JWT.
    /// </summary>
    private static readonly (int Id, string City, string Country, string Iso, string Continent, float Lat, float Lon)[] Locations =
    [
        (1, "Frankfurt", "Germany", "DE", "Europe", 50.11f, 8.68f),
        (2, "London", "United Kingdom", "GB", "Europe", 51.51f, -0.13f),
        (3, "New York", "United States", "US", "North America", 40.71f, -74.01f),
        (4, "Tokyo", "Japan", "JP", "Asia", 35.68f, 139.69f),
    ];

    /// <summary>Server id and its location id; every server answers at 127.0.0.1.</summary>
    private static readonly (int Id, int Location)[] Servers = [(1, 1), (2, 2), (3, 3), (4, 4), (5, 1), (6, 3)];

    private static readonly (int Id, string Code, string Name, int[] Servers)[] Groups =
    [
        (1, "free", "Free", [1, 3]),
        (2, "premium", "Premium", [1, 2, 3, 4]),
        (3, "streaming", "Streaming", [2, 3]),
        (4, "standard", "Standard", [5, 6]),
        (5, "safeswap", "SafeSwap", [4]),
        (6, "multihop", "Multihop", [2]),
        (7, "10gbps", "10 Gbps", [6]),
    ];

    /// <summary>Plan id, title, store period code, months and price in the asked currency.</summary>
    private static readonly (int Id, string Title, string Period, int Months, double Price)[] Plans =
        [(1, "Monthly", "P1M", 1, 12.99), (2, "Yearly", "P1Y", 12, 89.99), (3, "Two years", "P2Y", 24, 129.99)];

    private readonly Dictionary<string, Account> _accounts = [];
    private readonly Dictionary<string, (Account A, string Kind)> _tokens = [];
    private readonly Dictionary<string, (Account A, DateTime Expires)> _sessions = [];
    private readonly Dictionary<string, int> _promoCodes = [];
    private readonly Dictionary<string, List<Breach>> _breaches = [];
    private readonly Dictionary<string, string> _shortLinks = [];
    private readonly Dictionary<string, (int Count, long LastSeen)> _detected = [], _blocked = [];
    private readonly List<JsonObject> _events = [], _feedback = [];
    private readonly List<Registration> _registrations = [];
    private readonly JsonObject _remoteConfig = JsonNode.Parse("""
        {"minimum_supported_version": "1.0.0", "data_cap_info": {"usage_limit_mb": 10240},
         "notifications": {"is_notification_period_started": false, "restrict_to_use_app": false}}
        """)!.AsObject();
    private readonly string _trackerSession = Hex(16);
    private readonly byte[] _jwtKey = RandomNumberGenerator.GetBytes(32);
    private string _latestVersion = "1.0.0";
    private byte[] _installer = [];
    private int _ids;

    private void MapEndpoints()
    {
        var all = App.MapGroup("").AddEndpointFilter(async (context, next) =>
        {
            await _gate.WaitAsync();
            try
            {
                return await next(context);
            }
            finally
            {
                _gate.Release();
            }
        });
        RouteGroupBuilder Host(string name) => all.MapGroup("").RequireHost(name.Contains(':') ? name : name + ".norronix.com");

        var newApi = Host("new_api");
        newApi.MapPost("/v1/request/join", (JsonObject body) =>
        {
            if ((string?)body["email"] is not { } email || !email.Contains('@'))
            {
                return Err(400, "Invalid email.");
            }

            var account = Acct(email);
            account.Consent = (bool?)body["marketing_consent"] ?? false;
            _tokens.Remove(account.Code ?? "");
            _tokens[account.Code = Hex(20)] = (account, "code");
            App.Logger.LogInformation("Sign-in code for {Email}: {Code}", account.Email, account.Code);
            return Ok();
        });
        newApi.MapGet("/v1/tokens/{code}", (string code) => NextToken(Take(code, "code"), "verified"));
        newApi.MapGet("/v1/auth/confirm", (HttpContext c) => NextToken(Take(Bearer(c), "verified"), "confirmed"));
        newApi.MapGet("/v2/user/upgrade_identity", (HttpContext c) =>
            (Take(Bearer(c), "confirmed") ?? Auth(c)) is { } a ? Ok(new { token = Jwt(a, 30) }) : Err(401, "Invalid token."));
        newApi.MapGet("/v1/user/renew_identity", (HttpContext c) =>
            Auth(c) is { } a && _sessions.Remove(Bearer(c)) ? Ok(new { token = Jwt(a, 30) }) : Unauthorized());
        newApi.MapPost("/v1/users/logout", (HttpContext c) => Auth(c) is not null && _sessions.Remove(Bearer(c)) ? Ok() : Unauthorized());

        Host("service1").MapGet("/v3/user", (HttpContext c) => Auth(c) is not { } a ? Unauthorized() : Ok(new
        {
            uuid = a.Uuid,
            email = a.Email,
            created = a.Created,
            marketing_consent = a.Consent,
            services = (a.PremiumUntil == default ? new[] { "free" } : ["premium", "shield", "breach_scanner"]).Select((code, i) => Service(a, i + 1, code)),
        }));

        var api = Host("api");
        api.MapGet("/v1/remote_config", () => Ok(_remoteConfig));
        api.MapGet("/v3/servers", () => Ok(new
        {
            servers = Servers.Select(s => new { id = s.Id, location_id = s.Location, active = true }),
            groups = Groups.Select(Group),
            locations = Locations.Select(l => Location(l.Id)),
            continents = Locations.GroupBy(l => l.Continent).Select(g => new { name = g.Key, locations = g.Select(l => l.Id) }),
        }));
        api.MapGet("/v4/server", (HttpContext c, int[] groupId, int? serverId, int? locationId) =>
        {
            if (Auth(c) is not { } a)
            {
                return Unauthorized();
            }

            // A free account reaches the free and standard groups only; the best server is the first that fits.
            var groups = Groups.Where(g => (a.Premium || g.Code is "free" or "standard") && (groupId.Length == 0 || groupId.Contains(g.Id)));
            return Ok(Servers
                .Where(s => groups.Any(g => g.Servers.Contains(s.Id)) && (serverId ?? s.Id) == s.Id && (locationId ?? s.Location) == s.Location)
                .Take(1)
                .Select(s => new { id = s.Id, ip = Address, version = "2", location = Location(s.Location), groups = Groups.Where(g => g.Servers.Contains(s.Id)).Select(Group) }));
        });

        Host("atlasapi").MapGet("/v1/user/referral_stats", (HttpContext c) => Auth(c) is null ? Unauthorized()
            : Ok(new { being_referred_days = 0, referring_users_days = 0, accepted_invitations = 0 }));
        Host("atlasapiv2").MapPost("/v1/promotion/{code}/apply", (HttpContext c, string code) =>
        {
            if (Auth(c) is not { } a)
            {
                return Unauthorized();
            }

            if (!_promoCodes.TryGetValue(code, out var days))
            {
                return Err(404, "Promotion code not found.");
            }

            a.PremiumUntil = (a.Premium ? a.PremiumUntil : DateTime.UtcNow).AddDays(days);
            return Ok();
        });
        Host("v4api").MapGet("/v4/plans", (string? store, string? currency) => Ok(new
        {
            plans = new
            {
                products = Plans.Select(p =>
                {
                    var full = Plans[0].Price * p.Months;
                    var discount = Math.Round(100 - 100 * p.Price / full);
                    return new
                    {
                        id = p.Id, identifier = $"norronix_premium_{p.Months}m", title = p.Title, store = store ?? "stripe",
                        currency = currency ?? "USD", offering = "premium", price = p.Price, price_per_month = Math.Round(p.Price / p.Months, 2),
                        discount, comparative_final_price = full, badge_amount = (int)discount, subscription_period = p.Period,
                        recurrence_type = "recurring", coupon_discounts = (object?)null,
                    };
                }),
                add_ons = Array.Empty<object>(),
            },
        }));

        Host("hermes").MapPost("/v1/event", (JsonObject body) =>
        {
            var events = body["events"] as JsonArray ?? [];
            _events.AddRange(events.OfType<JsonObject>());
            return events.Count == 0 ? Err(400, "No events.") : Ok(new { received = events.Count });
        });

        var traps = Host("traps");
        traps.MapGet("/v1/breaches", (HttpContext c) => Scanner(c, a => Ok(a.Watched.Select(w => new
        {
            email_id = w.Id,
            email = w.Email,
            breaches = _breaches.GetValueOrDefault(w.Email, []).Select(b => new
            {
                id = b.Id, breach_id = b.Id, email_id = w.Id, email = w.Email, title = b.Title, description = $"{b.Title} exposed {string.Join(", ", b.Classes)}.",
                identifier = b.Title.ToLowerInvariant().Replace(' ', '-'), logo_path = $"/logos/{b.Title.ToLowerInvariant().Replace(' ', '-')}.png",
                breach_date = b.Date, data_classes = b.Classes, pwn_count = _breaches.Values.Sum(l => l.Count(x => x.Title == b.Title)), resolved = b.Resolved,
            }),
        }))));
        traps.MapPost("/v1/email", (HttpContext c, JsonObject body) => Scanner(c, a =>
        {
            if ((string?)body["email"] is not { } email || !email.Contains('@'))
            {
                return Err(400, "Invalid email.");
            }

            if (a.Watched.Any(w => w.Email == Norm(email)))
            {
                return Err(409, "Email is already monitored.");
            }

            if (!a.Premium && a.Watched.Count > 0)
            {
                return Err(403, "The free plan monitors one email.");
            }

            a.Watched.Add((++_ids, Norm(email)));
            return Ok(new { email_id = _ids });
        }));
        traps.MapDelete("/v1/email/{id:int}", (HttpContext c, int id) => Scanner(c, a => a.Watched.RemoveAll(w => w.Id == id) > 0 ? Ok() : Err(404, "Email not found.")));
        traps.MapPut("/v1/breach/resolve/{id:int}", (HttpContext c, int id) => Scanner(c, a =>
            a.Watched.SelectMany(w => _breaches.GetValueOrDefault(w.Email, [])).FirstOrDefault(b => b.Id == id) is { } breach
                ? Ok(new { resolved = breach.Resolved = true })
                : Err(404, "Breach not found.")));

        var downloads = Host("downloads");
        downloads.MapGet("/apps/windows/current-version.json", () => Ok(new { LatestVersion = _latestVersion, X64 = Installer("x64"), X86 = Installer("x86") }));
        downloads.MapGet("/apps/windows/{file}", (string file) => _installer.Length > 0 && (file == FileName("x64") || file == FileName("x86"))
            ? Results.File(_installer, "application/x-msi", file)
            : Err(404, "File not found."));

        // Any non-empty key is accepted here, unlike the Firebase Dynamic Links API, which rejects
        // a key that is not valid for its project. The suffix is the first ten hex digits of the
        // link's SHA-256, so the same link always gets the same short link.
        all.MapGroup("").RequireHost("firebasedynamiclinks.googleapis.com").MapPost("/v1/shortLinks", (string? key, JsonObject body) =>
        {
            var info = body["dynamic_link_info"];
            if (string.IsNullOrEmpty(key) || (string?)info?["link"] is not { } link)
            {
                return Err(400, "An API key and dynamic_link_info.link are required.");
            }

            var shortLink = $"{(string?)info["domain_uri_prefix"]}/{Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(link)))[..10]}";
            _shortLinks[shortLink] = link;
            return Ok(new { shortLink });
        });

        var bndw = Host("bndw");
        bndw.MapGet("/v1/usage", (HttpContext c) => Auth(c) is { } a ? Ok(new { used_data = Usage(a, 0) }) : Unauthorized());
        bndw.MapPost("/v1/usage", (HttpContext c, JsonObject body) => Auth(c) is { } a ? Ok(new { used_data = Usage(a, (long?)body["used_data"] ?? 0) }) : Unauthorized());

        var user = Host("user");
        user.MapPost("/v1/feedback", (HttpContext c, JsonObject body) =>
        {
            if (Auth(c) is not { } a)
            {
                return Unauthorized();
            }

            if (string.IsNullOrWhiteSpace((string?)body["feedback"]))
            {
                return Err(400, "Feedback is empty.");
            }

            body["email"] = a.Email;
            _feedback.Add(body);
            return Ok();
        });
        user.MapPost("/v1/user/device_link", (HttpContext c) =>
        {
            if (Auth(c) is not { } a)
            {
                return Unauthorized();
            }

            a.DeviceLinks.Add($"https://norronix.com/link?token={Hex(16)}");
            App.Logger.LogInformation("Device link for {Email}: {Link}", a.Email, a.DeviceLinks[^1]);
            return Ok();
        });

        var register = Host($"*:{RegisterPort}");
        register.MapPost("/v1/register", (HttpContext c, JsonObject body) =>
        {
            if (Auth(c) is not { } a)
            {
                return Unauthorized();
            }

            if ((string?)body["username"] != a.VpnUser || (string?)body["password"] != a.VpnPass)
            {
                return Err(403, "Invalid VPN credentials.");
            }

            if ((string?)body["public_key"] is not { } key || !Convert.TryFromBase64String(key, new byte[32], out var length) || length != 32)
            {
                return Err(400, "Invalid public key.");
            }

            _registrations.RemoveAll(r => r.PublicKey == key);
            var registration = new Registration(a.Email, key, (string?)body["profile"] ?? "", $"10.8.{++_ids / 250 % 250}.{_ids % 250 + 2}", Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));
            _registrations.Add(registration);
            return Ok(new { allowed_ips = new[] { registration.Address }, dns = new[] { "10.8.0.1" }, port = "51820", public_key = registration.ServerKey });
        });
        register.MapPost("/v1/unregister", (HttpContext c, JsonObject body) => Auth(c) is not { } a ? Unauthorized()
            : _registrations.RemoveAll(r => r.Email == a.Email && r.PublicKey == (string?)body["public_key"]) > 0 ? Ok() : Err(404, "Not registered."));

        Host($"*:{TrackerPort}").MapGet("/v1/trackers/stats", () => Ok(new { key = _trackerSession, detected = Stats(_detected), blocked = Stats(_blocked) }));

        App.MapFallback("{*path}", () => Err(404, "Not found."));
    }

    /// <summary>The free plan (group 1) runs for years; a premium plan and its features run until PremiumUntil (group 2).</summary>
    private static object Service(Account a, int id, string code) => new
    {
        id, code, created = a.Created, expires = code == "free" ? a.Created.AddYears(10) : a.PremiumUntil,
        meta = new { username = a.VpnUser, password = a.VpnPass, type = "vpn", vpn_server_groups = new[] { code == "free" ? 1 : 2 } },
    };

    private static object Group((int Id, string Code, string Name, int[] Servers) g) => new { id = g.Id, code = g.Code, name = g.Name, servers = g.Servers };

    private static object Location(int id)
    {
        var l = Locations.First(x => x.Id == id);
        return new
        {
            id, name = l.City, city_name = l.City, country_name = l.Country, continent = l.Continent, iso_code = l.Iso,
            coordinates = new { latitude = l.Lat, longitude = l.Lon },
        };
    }

    private static object Stats(Dictionary<string, (int Count, long LastSeen)> stats) =>
        stats.ToDictionary(s => s.Key, s => new { count = s.Value.Count, last_seen = s.Value.LastSeen });

    private static string Bearer(HttpContext c) => c.Request.Headers.Authorization.ToString() is var h && h.StartsWith("Bearer ") ? h[7..] : "";

    private string FileName(string arch) => $"NorroNix-{_latestVersion}-{arch}.msi";

    private object Installer(string arch) => new { FileName = FileName(arch), DownloadUrl = $"https://downloads.norronix.com/apps/windows/{FileName(arch)}" };

    private Account Acct(string email) => _accounts.TryGetValue(Norm(email), out var a) ? a : _accounts[Norm(email)] = new Account { Email = Norm(email) };

    /// <summary>The account of a live session JWT in the Authorization header, or null.</summary>
    private Account? Auth(HttpContext c) => _sessions.TryGetValue(Bearer(c), out var s) && s.Expires > DateTime.UtcNow ? s.A : null;

    /// <summary>Uses up a one-time code or token of the given kind.</summary>
    private Account? Take(string token, string kind) => _tokens.Remove(token, out var t) && t.Kind == kind ? t.A : null;

    private IResult NextToken(Account? account, string kind)
    {
        if (account is null)
        {
            return Err(401, "Invalid or used code.");
        }

        var token = Hex(20);
        _tokens[token] = (account, kind);
        return Ok(new { token });
    }

    /// <summary>The breach scanner serves every signed-in account; a free one watches one email (the client hides the details).</summary>
    private IResult Scanner(HttpContext c, Func<Account, IResult> action) => Auth(c) is not { } a ? Unauthorized() : action(a);

    private static long Usage(Account a, long add)
    {
        if (a.UsageMonth != DateTime.UtcNow.ToString("yyyy-MM"))
        {
            (a.UsedMb, a.UsageMonth) = (0, DateTime.UtcNow.ToString("yyyy-MM"));
        }

        return a.UsedMb += add;
    }

    private sealed class Account
    {
        public string Email = "", Uuid = Guid.NewGuid().ToString(), VpnUser = "nx" + Hex(6), VpnPass = Hex(12), UsageMonth = "";
        public string? Code;
        public DateTime Created = DateTime.UtcNow, PremiumUntil;
        public bool Consent;
        public long UsedMb;
        public List<(int Id, string Email)> Watched = [];
        public List<string> DeviceLinks = [];

        public bool Premium => PremiumUntil > DateTime.UtcNow;
    }

    private sealed class Breach
    {
        public int Id;
        public string Title = "", Date = DateTime.UtcNow.ToString("yyyy-MM-dd");
        public string[] Classes = [];
        public bool Resolved;
    }
}
