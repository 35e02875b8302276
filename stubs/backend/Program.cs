// Stand-in for the NorroNix service backend: `dotnet run --project stubs/backend` starts it alone and waits.
await NorroNix.Backend.BackendStandIn.Start().App.WaitForShutdownAsync();
