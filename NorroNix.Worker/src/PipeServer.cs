using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorroNix.IPC.Client;
using NorroNix.IPC.Dto;
using NorroNix.Worker.Services;

namespace NorroNix.Worker;

/// <summary>
/// Serves the client's named pipe one connection at a time: one JSON request line in, one JSON
/// response line out. A request that fails gets its error text back.
/// </summary>
internal class PipeServer : BackgroundService
{
    private readonly IKillSwitchService _killSwitchService;
    private readonly ILogger<PipeServer> _logger;
    private readonly IWireGuardService _wireGuardService;

    public PipeServer(ILogger<PipeServer> logger, IWireGuardService wireGuardService, IKillSwitchService killSwitchService)
    {
        _logger = logger;
        _wireGuardService = wireGuardService;
        _killSwitchService = killSwitchService;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // One pipe serves one client after another; a broken one is replaced.
            await using var pipe = CreatePipe();
            try
            {
                while (true)
                {
                    await pipe.WaitForConnectionAsync(stoppingToken);
                    await ServeAsync(pipe, stoppingToken);
                    pipe.Disconnect();
                }
            }
            catch (Exception e) when (!stoppingToken.IsCancellationRequested)
            {
                _logger.LogError(e, "Failed to serve a pipe connection.");
            }
        }
    }

    /// <summary>
    /// On Windows the worker runs as LocalSystem, so signed-in users are let in to read and write.
    /// </summary>
    private static NamedPipeServerStream CreatePipe()
    {
        if (!OperatingSystem.IsWindows())
        {
            return new NamedPipeServerStream(PipeClient.PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        var security = new PipeSecurity();
        security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
            PipeAccessRights.ReadWrite, AccessControlType.Allow));
        return NamedPipeServerStreamAcl.Create(PipeClient.PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte,
            PipeOptions.Asynchronous, 0, 0, security);
    }

    private async Task ServeAsync(NamedPipeServerStream pipe, CancellationToken stoppingToken)
    {
        var reader = new StreamReader(pipe, leaveOpen: true);
        var writer = new StreamWriter(pipe, leaveOpen: true) { AutoFlush = true };
        var request = JsonConvert.DeserializeObject<IpcRequest>(await reader.ReadLineAsync(stoppingToken) ?? string.Empty);
        await writer.WriteLineAsync(JsonConvert.SerializeObject(Handle(request)));
        // Disconnecting drops what the client has not read yet, so its closing is awaited first.
        await reader.ReadToEndAsync(stoppingToken);
    }

    private IpcResponse Handle(IpcRequest request)
    {
        try
        {
            var response = new IpcResponse { IsSuccess = true };
            switch (request.Type)
            {
                case IpcRequestType.SetWireGuardConfiguration:
                    // Ephemeral: the service manager deletes the tunnel service once it stops.
                    response.IsSuccess = _wireGuardService.Add(request.Configuration, true, request.ServiceName);
                    break;
                case IpcRequestType.RemoveWireGuardConfiguration:
                    _wireGuardService.Remove();
                    break;
                case IpcRequestType.ActivateKillSwitch:
                    _killSwitchService.Activate(request.IpAddress);
                    break;
                case IpcRequestType.UpdateKillSwitch:
                    _killSwitchService.Update(request.IpAddress);
                    break;
                case IpcRequestType.DeactivateKillSwitch:
                    _killSwitchService.Deactivate();
                    break;
                case IpcRequestType.AddKillSwitchServerIp:
                    _killSwitchService.AddServerIp(request.ServerIp);
                    break;
                case IpcRequestType.IsKillSwitchActive:
                    response.IsKillSwitchActive = _killSwitchService.IsKillSwitchActive();
                    break;
            }

            return response;
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Failed to carry out {request?.Type}.");
            return new IpcResponse { Error = e.Message };
        }
    }
}
