using System.Text.Json.Serialization;
using DORTENOR.BonusApp.Client.Services.Api;
using DORTENOR.BonusApp.Client.Services.LocalStorage;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace DORTENOR.BonusApp.Client.Pages;

public partial class Index
{
    /// <summary>
    /// Row shape for the grid, and also the shape stored per date in local storage, so the JSON
    /// names must stay stable or cached lists will not deserialize.
    /// </summary>
    public class ProductViewModel
    {
        /// <summary>
        /// Parameterless constructor used when a cached list is read back from storage.
        /// </summary>
        [JsonConstructor]
        public ProductViewModel()
        {
        }
        
        public ProductViewModel(Product p)
        {
            WebshopUrl = p.WebshopUrl;
            Title = p.Title;
            Brand = p.Brand;
            SalesUnitSize = p.SalesUnitSize;
            BonusMechanism = p.BonusMechanism;
            BonusStartDate = p.BonusStartDate;
            BonusEndDate = p.BonusEndDate;
            PriceBeforeBonus = p.PriceBeforeBonus;
        }
        
        [JsonPropertyName("webshopUrl")]
        public string WebshopUrl { get; set; }
        
        [JsonPropertyName("title")]
        public string Title { get; set; }
        
        [JsonPropertyName("brand")]
        public string Brand { get; set; }
        
        [JsonPropertyName("salesUnitSize")]
        public string SalesUnitSize { get; set; }
        
        [JsonPropertyName("bonusMechanism")]
        public string BonusMechanism { get; set; }
        
        [JsonPropertyName("bonusStartDate")]
        public DateOnly BonusStartDate { get; set; }
        
        [JsonPropertyName("bonusEndDate")]
        public DateOnly BonusEndDate { get; set; }
        
        [JsonPropertyName("priceBeforeBonus")]
        public double PriceBeforeBonus { get; set; }
    }
    
    [Inject]
    private ILocalStorageService LocalStorage { get; set; } = null!;
    
    [Inject]
    private AHApiClient Api { get; set; } = null!;

    DateTime? _dateTime = DateTime.Now;

    private List<ProductViewModel>? _products;

    private MudDataGrid<ProductViewModel> _dataGrid = null!;

    private string? _searchString;

    /// <summary>
    /// A blank search matches every row; otherwise a row matches when the title, brand or bonus
    /// mechanism contains the text, ignoring case. Null fields never match.
    /// </summary>
    private Func<ProductViewModel, bool> _quickFilter => x =>
    {
        if (string.IsNullOrWhiteSpace(_searchString))
            return true;

        if (x.Title?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) ?? false)
            return true;

        if (x.Brand?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) ?? false)
            return true;

        if (x.BonusMechanism?.Contains(_searchString, StringComparison.OrdinalIgnoreCase) ?? false)
            return true;

        return false;
    };

    /// <summary>
    /// Products are fetched once per selected date; later grid reloads reuse the in-memory list
    /// until a date change clears it. The grid applies neither the quick filter nor the column
    /// filters to server data, so both are applied here.
    /// </summary>
    private async Task<GridData<ProductViewModel>> LoadServerData(GridState<ProductViewModel> state)
    {
        if (_products is null)
        {
            _products = await GetAllBonusProducts();
        }

        var items = _products.Where(_quickFilter);
        foreach (var filterDefinition in state.FilterDefinitions)
        {
            items = items.Where(filterDefinition.GenerateFilterFunction());
        }
        var rows = items.ToList();
        
        return new GridData<ProductViewModel>
        {
            Items = rows,
            TotalItems = rows.Count,
        };
    }

    private async Task DateChanged(DateTime? newDate)
    {
        if (newDate != _dateTime)
        {
            _dateTime = newDate;

            // Clearing the list forces LoadServerData to fetch for the new date instead of
            // returning the old rows.
            _products = null;

            await _dataGrid.ReloadServerData();

            // Regrouping after the reload so groups reflect the new rows.
            _dataGrid.GroupItems();
        }
    }

    /// <summary>
    /// Reloading and regrouping on each keystroke keeps the rows and groups in line with the quick
    /// filter.
    /// </summary>
    private async void SearchValueChanged()
    {
        await _dataGrid.ReloadServerData();
        _dataGrid.GroupItems();
    }

    async Task<List<ProductViewModel>> GetAllBonusProducts()
    {
        List<ProductViewModel> products = new();

        // A cleared picker gives no date, and so no products.
        if (_dateTime is null)
            return products;

        var date = DateOnly.FromDateTime(_dateTime.Value);
        
        // One cache entry per day, so each date is fetched from the API at most once per browser.
        var localStorageKey = $"GetAllBonusProducts_{date}";
        
        var cachedProducts = await LocalStorage.GetItemAsync<List<ProductViewModel>>(localStorageKey);
        
        if (cachedProducts is not null)
        {
            return cachedProducts;
        }
        
        var bonusPageMeta = await Api.GetBonusPageMetadata();

        // Cleared when a segment fails, so that a list lacking its products is not stored.
        var complete = true;
        
        foreach (var period in bonusPageMeta.Periods)
        {
            // Only periods whose range includes the chosen date are read; both ends are inclusive.
            if (date < period.BonusStartDate || date > period.BonusEndDate)
                continue;
            
            foreach (var url in period.UrlMetadataList)
            {
                var section = await Api.GetResource<BonusSection>(url.Url);
                foreach (var groupOrProduct in section.BonusGroupOrProducts)
                {
                    if (groupOrProduct.Product is not null)
                    {
                        products.Add(new ProductViewModel(groupOrProduct.Product));
                    }
                    
                    // A bonus group holds its products in a separate segment request. A failing
                    // segment is logged and skipped so the other products still load; the list is
                    // then not stored, so that date is fetched again next time.
                    if (groupOrProduct.BonusGroup is not null)
                    {
                        try
                        {
                            var response =
                                await Api.GetBonusPageSegment(date, groupOrProduct.BonusGroup.SegmentId, false);

                            foreach (var product in response.Products)
                            {
                                products.Add(new ProductViewModel(product));
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            complete = false;
                        }
                    }
                }
            }
        }

        // Stored even when empty, so a date with no bonus also skips the API next time.
        if (complete)
            await LocalStorage.SetItemAsync<List<ProductViewModel>>(localStorageKey, products);
        
        return products;
    }
}
