/*
 * Renders the Index page with bUnit against FakeApi and InMemoryIndexedDB, and checks the rows its
 * MudDataGrid loads. The constructor sets up three periods, each with one national section, plus
 * segment answers for today. Each test opens the page, waits for rows, then drives search, a
 * column filter or the date picker, and reads the titles from ServerItems.
 */
using Bunit;
using DORTENOR.BonusApp.Client.Pages;
using MudBlazor;
using MudBlazor.Services;
using static DORTENOR.BonusApp.Client.Pages.Index;

namespace DORTENOR.BonusApp.Tests;

public class IndexPageTests : BunitContext, IAsyncLifetime
{
    /// <summary>
    /// Fixed once for the class, so every period, segment key and stored-list key in a test uses
    /// the same date.
    /// </summary>
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Now);

    private readonly FakeApi _api = new();
    private readonly InMemoryIndexedDB _indexedDB;
    private readonly List<string> _periods = new();

    public IndexPageTests()
    {
        // In loose mode bUnit returns default for JS calls that were not set up. This lets the
        // MudBlazor calls that the in-memory store passes on go through.
        JSInterop.Mode = JSRuntimeMode.Loose;
        _indexedDB = new InMemoryIndexedDB(JSInterop.JSRuntime);
        Services.AddMudServices();
        _api.Register(Services, _indexedDB);

        // Two periods that hold today, one at each end, and one that starts tomorrow.
        AddPeriod(Today.AddDays(-6), Today, Product("Halfvolle melk", "Weidegoud", "2e halve prijs"), Group(1));
        AddPeriod(Today, Today.AddDays(6), Group(2), Group(3));
        AddPeriod(Today.AddDays(1), Today.AddDays(7), Product("Appelsap", "Boomgaard", "25% korting"));
        // Segment answers exist only for today and for groups 1 and 3. Group 2 therefore gets a
        // 404.
        AddSegment(Today, 1, Product("Koffiebonen", "Brandpunt", "1 + 1 gratis"), Product("Thee", "Brandpunt", "1 + 1 gratis"));
        AddSegment(Today, 3, Product("Pindakaas", "Noordhoek", "2 voor 5,00"));
    }

    public Task InitializeAsync() => Task.CompletedTask;

    // MudBlazor's services dispose only asynchronously.
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    /// <summary>
    /// A product fragment. AddPeriod wraps it as {"product": ...}.
    /// </summary>
    private static string Product(string title, string brand, string bonusMechanism) =>
        $$"""{ "title": "{{title}}", "brand": "{{brand}}", "bonusMechanism": "{{bonusMechanism}}" }""";

    /// <summary>
    /// A group carries only its segmentId. Its products come from the segment endpoint.
    /// </summary>
    private static string Group(int segmentId) => $$"""{ "bonusGroup": { "segmentId": {{segmentId}} } }""";

    private void AddPeriod(DateOnly start, DateOnly end, params string[] items)
    {
        // The metadata lists this relative URL, and the section answer is keyed on the same URL
        // with /mobile-services/ in front.
        var url = $"bonuspage/v2/section/national?date={start:yyyy-MM-dd}&end={end:yyyy-MM-dd}";
        _periods.Add($$"""{ "bonusStartDate": "{{start:yyyy-MM-dd}}", "bonusEndDate": "{{end:yyyy-MM-dd}}", "urlMetadataList": [ { "url": "{{url}}" } ] }""");
        // Rewritten on every call, so after the constructor the metadata lists all three periods.
        _api.Answers["/mobile-services/bonuspage/v1/metadata"] = $$"""{ "periods": [ {{string.Join(",", _periods)}} ] }""";
        // Items that already contain "bonusGroup" pass through as they are. Product fragments get
        // wrapped.
        var products = items.Select(item => item.Contains("bonusGroup") ? item : $$"""{ "product": {{item}} }""");
        _api.Answers["/mobile-services/" + url] = $$"""{ "bonusGroupOrProducts": [ {{string.Join(",", products)}} ] }""";
    }

    private void AddSegment(DateOnly date, int segmentId, params string[] products) =>
        _api.Answers[$"/mobile-services/bonuspage/v1/segment?date={date:yyyy-MM-dd}&segmentId={segmentId}&includeActivatableDiscount=False"] =
            $$"""{ "segmentId": {{segmentId}}, "products": [ {{string.Join(",", products)}} ] }""";

    private IRenderedComponent<MudDataGrid<ProductViewModel>> OpenPage()
    {
        // Rendered first because MudBlazor popovers, such as the date picker, need a provider in
        // the tree.
        Render<MudPopoverProvider>();
        var grid = Render<Client.Pages.Index>().FindComponent<MudDataGrid<ProductViewModel>>();
        // Rows load asynchronously, so the test waits until ServerItems holds some before it reads
        // them.
        grid.WaitForAssertion(() => Assert.NotEmpty(grid.Instance.ServerItems));
        return grid;
    }

    private static string[] Titles(IRenderedComponent<MudDataGrid<ProductViewModel>> grid) =>
        grid.Instance.ServerItems.Select(p => p.Title).Order().ToArray();

    [Fact]
    public void OpeningListsTheProductsOfEveryPeriodHoldingTheDateGroupedByBonus()
    {
        // Today falls in the first two periods. The first gives Halfvolle melk, plus group 1 with
        // Koffiebonen and Thee. The second gives group 2, which fails, and group 3 with Pindakaas.
        // The third period starts at Today+1.
        var grid = OpenPage();

        // Segment 2 fails and is skipped, so the list is not stored; the period starting tomorrow
        // is not read.
        Assert.Equal(["Halfvolle melk", "Koffiebonen", "Pindakaas", "Thee"], Titles(grid));
        Assert.Contains("Bonus: 1 + 1 gratis", grid.Markup);
        // The key uses the DateOnly's default string form, the same form used at 568 and 577.
        Assert.DoesNotContain($"GetAllBonusProducts_{Today}", _indexedDB.Records.Keys);
    }

    [Fact]
    public void SearchNarrowsTheRowsByTitleBrandOrBonusIgnoringCase()
    {
        var grid = OpenPage();
        var search = grid.Find("input[placeholder=Zoeken]");

        // The search matches title, brand or bonus text without regard to case. BRANDPUNT matches
        // the brand of both group-1 products, melk matches one title, and 5,00 matches "2 voor
        // 5,00". A search of only a space lists all four rows again.
        search.Input("BRANDPUNT");
        grid.WaitForAssertion(() => Assert.Equal(["Koffiebonen", "Thee"], Titles(grid)));
        search.Input("melk");
        grid.WaitForAssertion(() => Assert.Equal(["Halfvolle melk"], Titles(grid)));
        search.Input("5,00");
        grid.WaitForAssertion(() => Assert.Equal(["Pindakaas"], Titles(grid)));
        search.Input(" ");
        grid.WaitForAssertion(() => Assert.Equal(4, Titles(grid).Length));
    }

    [Fact]
    public async Task ColumnFilterNarrowsTheRows()
    {
        var grid = OpenPage();

        // The filter is added through the component's dispatcher. Only Pindakaas has the brand
        // Noordhoek.
        await grid.InvokeAsync(() => grid.Instance.AddFilterAsync(new FilterDefinition<ProductViewModel>
        {
            Column = grid.Instance.RenderedColumns.Single(c => c.Title == "Merk"),
            Operator = FilterOperator.String.Equal,
            Value = "Noordhoek"
        }));

        Assert.Equal(["Pindakaas"], Titles(grid));
    }

    [Fact]
    public async Task AnotherDateIsFetchedUnlessItsListIsStored()
    {
        var grid = OpenPage();
        var picker = grid.FindComponent<MudDatePicker>();
        // A date thirty days back lies in no period, so only the stored list can give it rows.
        var stored = Today.AddDays(-30);
        _indexedDB.Store($"GetAllBonusProducts_{stored}", new[] { new ProductViewModel { Title = "Bewaard", BonusMechanism = "1 + 1 gratis" } });
        var requests = _api.Requests.Count;

        // The picker reports a DateTime?, so the date is passed as midnight of that day.
        await grid.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(stored.ToDateTime(TimeOnly.MinValue)));
        Assert.Equal(["Bewaard"], Titles(grid));
        // The stored list is served without any new request.
        Assert.Equal(requests, _api.Requests.Count);

        // Today+7 lies only in the third period, from Today+1 to Today+7, so Appelsap is listed.
        // No segment is involved, nothing fails, and the fetched list is stored under that date.
        await grid.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(Today.AddDays(7).ToDateTime(TimeOnly.MinValue)));
        Assert.Equal(["Appelsap"], Titles(grid));
        Assert.Contains($"GetAllBonusProducts_{Today.AddDays(7)}", _indexedDB.Records.Keys);

        // A cleared picker lists nothing.
        await grid.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(null));
        Assert.Empty(Titles(grid));
    }
}
