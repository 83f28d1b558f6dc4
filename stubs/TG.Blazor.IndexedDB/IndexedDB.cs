// Stand-in for the TG.Blazor.IndexedDB package, which NuGet does not serve here: only what the
// app calls, kept in the browser's IndexedDB through wwwroot/indexedDb.Blazor.js.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace TG.Blazor.IndexedDB;

public class DbStore
{
    public string DbName { get; set; } = "";
    public int Version { get; set; }
    public List<StoreSchema> Stores { get; } = new();
}

public class StoreSchema
{
    public string Name { get; set; } = "";
    public IndexSpec PrimaryKey { get; set; } = new();
}

public class IndexSpec
{
    public string Name { get; set; } = "";
    public string KeyPath { get; set; } = "";
    public bool Auto { get; set; }
}

public class StoreRecord<T>
{
    public string Storename { get; set; } = "";
    public T? Data { get; set; }
}

public enum IndexDBActionOutCome
{
    Successful,
    Failed
}

public class IndexedDBNotificationArgs : EventArgs
{
    public IndexDBActionOutCome Outcome { get; set; }
    public string Message { get; set; } = "";
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddIndexedDB(this IServiceCollection services, Action<DbStore> options)
    {
        var dbStore = new DbStore();
        options(dbStore);
        services.AddSingleton(dbStore);
        services.AddScoped<IndexedDBManager>();
        return services;
    }
}

/// <summary>
/// Each action opens the configured database (creating its stores on upgrade) and raises
/// ActionCompleted with its outcome; a failure is reported there and not thrown.
/// </summary>
public class IndexedDBManager
{
    private readonly DbStore _dbStore;
    private readonly IJSRuntime _jsRuntime;

    public event EventHandler<IndexedDBNotificationArgs>? ActionCompleted;

    public IndexedDBManager(DbStore dbStore, IJSRuntime jsRuntime)
    {
        _dbStore = dbStore;
        _jsRuntime = jsRuntime;
    }

    /// <summary>
    /// The stored record with this key, or default when the store holds none.
    /// </summary>
    public Task<TResult?> GetRecordById<TInput, TResult>(string storeName, TInput id)
        => Invoke<TResult>("getRecordById", storeName, id, $"Record {id} read from {storeName}");

    /// <summary>
    /// Stores the record, replacing one with the same key.
    /// </summary>
    public Task UpdateRecord<T>(StoreRecord<T> recordToUpdate)
        => Invoke<object>("updateRecord", recordToUpdate.Storename, recordToUpdate.Data, $"Record updated in {recordToUpdate.Storename}");

    private async Task<TResult?> Invoke<TResult>(string action, string storeName, object? argument, string message)
    {
        try
        {
            var result = await _jsRuntime.InvokeAsync<TResult?>($"TGIndexedDB.{action}", _dbStore, storeName, argument);
            ActionCompleted?.Invoke(this, new IndexedDBNotificationArgs { Outcome = IndexDBActionOutCome.Successful, Message = message });
            return result;
        }
        catch (JSException e)
        {
            ActionCompleted?.Invoke(this, new IndexedDBNotificationArgs { Outcome = IndexDBActionOutCome.Failed, Message = e.Message });
            return default;
        }
    }
}
