/*
 * Checks the IndexedDB-backed ILocalStorageService over InMemoryIndexedDB. A missing key is
 * reported absent and reads as null, a stored value reads back, and storing under the same key
 * again replaces the old value.
 */
using DORTENOR.BonusApp.Client.Services.LocalStorage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace DORTENOR.BonusApp.Tests;

public class LocalStorageTests
{
    [Fact]
    public async Task StoresValueUnderItsKeyAndReadsItBack()
    {
        // The service resolves with nothing more than an IJSRuntime registered, and the in-memory
        // store answers that runtime.
        var storage = new ServiceCollection()
            .AddSingleton<IJSRuntime>(new InMemoryIndexedDB())
            .AddIndexedDBLocalStorage()
            .BuildServiceProvider()
            .GetRequiredService<ILocalStorageService>();

        Assert.False(await storage.ContainItemAsync("producten"));
        Assert.Null(await storage.GetItemAsync<List<string>>("producten"));

        await storage.SetItemAsync("producten", new List<string> { "melk" });

        Assert.True(await storage.ContainItemAsync("producten"));
        Assert.Equal(["melk"], await storage.GetItemAsync<List<string>>("producten"));

        await storage.SetItemAsync("producten", new List<string> { "kaas" });

        Assert.Equal(["kaas"], await storage.GetItemAsync<List<string>>("producten"));
    }
}
