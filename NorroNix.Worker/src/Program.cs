using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NorroNix.Worker;

// A Windows service when the service manager starts it (as LocalSystem), a console otherwise.
var builder = Host.CreateApplicationBuilder(args);
builder.Services.AddWindowsService().AddWorker();
builder.Build().Run();
