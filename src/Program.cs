/*
 * Starts the WebAssembly client. It mounts App and the head outlet, lets configuration replace the
 * default CORS proxy prefix, registers the MudBlazor and API services, and then runs the host.
 */
using DORTENOR.BonusApp.Client;
using DORTENOR.BonusApp.Client.Services.Api;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// The CORS proxy prefix comes from wwwroot/appsettings*.json when set there.
AHApiConstants.CorsProxyUrl = builder.Configuration["CorsProxyUrl"] ?? AHApiConstants.CorsProxyUrl;

builder.Services.AddMudServices();
builder.Services.AddAHApi();

await builder.Build().RunAsync();
