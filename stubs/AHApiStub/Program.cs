// Stand-in for the CORS proxy and the AH API behind it, which can't be reached from here. Like the
// proxy it takes the escaped target URL from the query string; it answers the target's token and
// bonus page endpoints from the JSON file named by DataFile, whose weeks are counted from the
// Monday of the day it starts.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Web;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors();
var app = builder.Build();

var lifetime = app.Configuration.GetValue("TokenLifetimeSeconds", 3600);
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, app.Configuration["DataFile"]!)))!;
var monday = DateOnly.FromDateTime(DateTime.Today).AddDays(-((int)(DateTime.Today.DayOfWeek + 6) % 7));
var periods = data["weeks"]!.AsArray()
    .Select((week, i) => new Period(monday.AddDays(7 * i), monday.AddDays(7 * i + 6), week!["sections"]!.AsArray()))
    .ToList();
// Access tokens issued, with the moment each expires.
var tokens = new ConcurrentDictionary<string, DateTime>();

app.Use(async (context, next) =>
{
    await next();
    Console.WriteLine($"{context.Request.Method} {Target(context)?.PathAndQuery} {context.Response.StatusCode}");
});
app.UseCors(policy => policy.AllowAnyOrigin().AllowAnyMethod().WithHeaders("Authorization", "Content-Type"));

app.Run(async context =>
{
    var target = Target(context);
    if (target is null)
    {
        context.Response.StatusCode = StatusCodes.Status400BadRequest;
        return;
    }

    if (target.AbsolutePath == "/mobile-auth/v1/auth/token/anonymous" && HttpMethods.IsPost(context.Request.Method))
    {
        var body = await context.Request.ReadFromJsonAsync<JsonObject>();
        if (string.IsNullOrEmpty((string?)body?["clientId"]))
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }

        var accessToken = NewToken();
        tokens[accessToken] = DateTime.UtcNow.AddSeconds(lifetime);
        await context.Response.WriteAsJsonAsync(new { access_token = accessToken, refresh_token = NewToken(), expires_in = lifetime });
        return;
    }

    var authorization = context.Request.Headers.Authorization.ToString();
    if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization[7..], out var expires) || expires < DateTime.UtcNow)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }

    var query = HttpUtility.ParseQueryString(target.Query);
    var period = DateOnly.TryParseExact(query["date"], "yyyy-MM-dd", out var date)
        ? periods.FirstOrDefault(p => p.Start <= date && date <= p.End)
        : null;
    var answer = target.AbsolutePath switch
    {
        "/mobile-services/bonuspage/v1/metadata" => new JsonObject { ["periods"] = new JsonArray(periods.Select(Metadata).ToArray()) },
        "/mobile-services/bonuspage/v1/segment" => Segment(period, query["segmentId"]),
        var path when path.StartsWith("/mobile-services/bonuspage/v2/section/") => Section(period, path.Split('/').Last()),
        _ => null
    };
    if (answer is null)
    {
        context.Response.StatusCode = StatusCodes.Status404NotFound;
        return;
    }

    await context.Response.WriteAsJsonAsync(answer);
});

app.Run();

static Uri? Target(HttpContext context) =>
    Uri.TryCreate(Uri.UnescapeDataString(context.Request.QueryString.Value?.TrimStart('?') ?? ""), UriKind.Absolute, out var target) ? target : null;

static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

static JsonNode Metadata(Period period) => new JsonObject
{
    ["bonusStartDate"] = $"{period.Start:yyyy-MM-dd}",
    ["bonusEndDate"] = $"{period.End:yyyy-MM-dd}",
    ["urlMetadataList"] = new JsonArray(period.Sections.Select(section => (JsonNode)new JsonObject
    {
        ["url"] = $"bonuspage/v2/section/{section!["sectionType"]}?application=AHWEBSHOP&date={period.Start:yyyy-MM-dd}",
        ["count"] = section["bonusGroupOrProducts"]!.AsArray().Count,
        ["bonusType"] = (string?)section["sectionType"],
        ["description"] = (string?)section["sectionDescription"]
    }).ToArray())
};

// A section lists its single products and its groups, the groups without their products.
static JsonNode? Section(Period? period, string sectionType)
{
    var section = period?.Sections.FirstOrDefault(s => (string?)s!["sectionType"] == sectionType);
    if (section is null)
        return null;

    var items = new JsonArray();
    foreach (var item in section["bonusGroupOrProducts"]!.AsArray())
    {
        if (item!["product"] is { } product)
        {
            items.Add(new JsonObject { ["product"] = Dated(product, period!) });
            continue;
        }
        var group = Dated(item["bonusGroup"]!, period!);
        group.Remove("products");
        items.Add(new JsonObject { ["bonusGroup"] = group });
    }
    return new JsonObject
    {
        ["sectionType"] = sectionType,
        ["sectionDescription"] = (string?)section["sectionDescription"],
        ["bonusGroupOrProducts"] = items
    };
}

// A bonus group with its products, when one of the period's sections holds that segment.
static JsonNode? Segment(Period? period, string? segmentId)
{
    var group = period?.Sections
        .SelectMany(section => section!["bonusGroupOrProducts"]!.AsArray())
        .Select(item => item!["bonusGroup"])
        .FirstOrDefault(g => g is not null && g["segmentId"]!.ToString() == segmentId);
    if (group is null)
        return null;

    var answer = Dated(group, period!);
    answer["products"] = new JsonArray(group["products"]!.AsArray().Select(p => (JsonNode)Dated(p!, period!)).ToArray());
    return answer;
}

// A copy carrying the dates of its period.
static JsonObject Dated(JsonNode node, Period period)
{
    var copy = node.DeepClone().AsObject();
    copy["bonusStartDate"] = $"{period.Start:yyyy-MM-dd}";
    copy["bonusEndDate"] = $"{period.End:yyyy-MM-dd}";
    return copy;
}

record Period(DateOnly Start, DateOnly End, JsonArray Sections);
