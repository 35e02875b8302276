/*
 * A fresh pipe is opened for each request and disposed after the reply, so no connection is shared
 * between calls; the worker's PipeServer listens under the same pipe name.
 */
using System.IO.Pipes;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using NorroNix.IPC.Dto;

namespace NorroNix.IPC.Client;

/// <summary>
/// Writes each request as one JSON line and reads one JSON line back. A worker that cannot be
/// reached gives a failed response with the reason.
/// </summary>
public class PipeClient : IPipeClient
{
    /// <summary>
    /// The worker creates its server pipe from this constant, so both ends change together.
    /// </summary>
    public const string PipeName = "NorroNixWorker";

    /// <summary>
    /// Milliseconds ConnectAsync waits for the worker before throwing, which the catch turns into
    /// an error response.
    /// </summary>
    private const int ConnectTimeout = 5000;

    public async Task<IpcResponse> SendRequestAsync(IpcRequest request)
    {
        try
        {
            await using var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            // The request's token cancels the connect and the read, but not the write.
            await pipe.ConnectAsync(ConnectTimeout, request.CancellationToken);

            using var reader = new StreamReader(pipe);
            // AutoFlush sends the line at once; without it the request could stay buffered while
            // the reply is awaited.
            await using var writer = new StreamWriter(pipe) { AutoFlush = true };
            await writer.WriteLineAsync(JsonConvert.SerializeObject(request));

            // A closed pipe or empty line deserializes to null, so the fallback error is returned
            // instead of null.
            return JsonConvert.DeserializeObject<IpcResponse>(await reader.ReadLineAsync(request.CancellationToken) ?? string.Empty)
                   ?? new IpcResponse { Error = "The worker service closed the connection." };
        }
        catch (Exception exception)
        {
            return new IpcResponse { Error = exception.Message };
        }
    }
}

public static class PipeClientModule
{
    public static IServiceCollection AddPipeClient(this IServiceCollection services)
    {
        return services.AddSingleton<IPipeClient, PipeClient>();
    }
}
