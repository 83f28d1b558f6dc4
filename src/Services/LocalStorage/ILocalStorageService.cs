namespace DORTENOR.BonusApp.Client.Services.LocalStorage;

/// <summary>
/// Values kept per key in the browser; a missing key reads as default.
/// </summary>
public interface ILocalStorageService
{
    Task<T?> GetItemAsync<T>(string key);

    Task SetItemAsync<T>(string key, T value);

    Task<bool> ContainItemAsync(string key);
}
