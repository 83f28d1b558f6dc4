/*
 * Provides ILocalStorageService on top of the browser's IndexedDB. The registration creates one
 * database at version 1 with a single store keyed by each record's key property, and registers the
 * service as scoped. The service wraps each value in a key/value record, so the one store holds
 * values of any type, read and written by string key.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using System.Text.Json;
using DORTENOR.BonusApp.Client.Services.Api;
using Microsoft.Extensions.DependencyInjection;
using TG.Blazor.IndexedDB;

namespace DORTENOR.BonusApp.Client.Services.LocalStorage;

public static class IndexedDBLocalStorageConstants
{
    /// <summary>
    /// Shared by the registration and the service, so the service reads the store created at
    /// startup.
    /// </summary>
    public static string DbName = "LocalStorageDb";
    public static string StoreName = "LocalStorageStore";
}

public static class IndexedDBLocalStorageServiceCollectionExtensions
{
    public static IServiceCollection AddIndexedDBLocalStorage(this IServiceCollection services)
    {
        services.AddIndexedDB(dbStore =>
        {
            dbStore.DbName = IndexedDBLocalStorageConstants.DbName;
            dbStore.Version = 1;

            // Auto is false, so keys come from the records themselves rather than being generated.
            dbStore.Stores.Add(new StoreSchema
            {
                Name = IndexedDBLocalStorageConstants.StoreName,
                PrimaryKey = new IndexSpec { Name = "key", KeyPath = "key", Auto = false }
            });
        });

        services.AddScoped<ILocalStorageService, IndexedDBLocalStorageService>();
        
        return services;
    }
}

public class IndexedDBLocalStorageService : ILocalStorageService
{
    private readonly IndexedDBManager _dbManager;

    public IndexedDBLocalStorageService(IndexedDBManager dbManager)
    {
        _dbManager = dbManager;
        // Every completed database action is written to the console with its outcome and message.
        _dbManager.ActionCompleted += _dbManager_ActionCompleted;
    }

    private void _dbManager_ActionCompleted(object sender, IndexedDBNotificationArgs e)
    {
        Console.WriteLine($"{e.Outcome} {e.Message}");
    }


    private record KeyValueRecord<T>(string Key, T Value);

    public async Task<T?> GetItemAsync<T>(string key)
    {
        var result = await _dbManager.GetRecordById<string, KeyValueRecord<T>>(IndexedDBLocalStorageConstants.StoreName,
            key);

        // A missing key gives default(T), which is null for reference types such as the cached
        // product lists and response strings.
        return result is null ? default : result.Value;
    }

    public async Task SetItemAsync<T>(string key, T value)
    {
        // Uses UpdateRecord, which inserts or replaces, so a key that already exists gets the new
        // value.
        await _dbManager.UpdateRecord(new StoreRecord<KeyValueRecord<T>>
        {
            Storename = IndexedDBLocalStorageConstants.StoreName,
            Data = new KeyValueRecord<T>(key, value)
        });
    }

    public async Task<bool> ContainItemAsync(string key)
    {
        // The value is read as object since only the record's presence matters.
        var result = await _dbManager.GetRecordById<string, KeyValueRecord<object>>(
            IndexedDBLocalStorageConstants.StoreName,
            key);

        return result is not null;
    }
}
