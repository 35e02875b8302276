using System.Net.Http;

namespace NorroNix.Domain.Services.Implementations;

public class WebClientWrapper : IWebClient
{
    /// <summary>
    /// Streams the body into the file without checking the status code, so an error response body
    /// is written as if it were the file. The file is created or overwritten.
    /// </summary>
    public async Task DownloadAsync(string fileUrl, string filePath)
    {
        using var httpClient = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Get, fileUrl);
        using var response = await httpClient.SendAsync(request);
        using var contentStream = await response.Content.ReadAsStreamAsync();
        using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 10000,
            true);
        await contentStream.CopyToAsync(stream);
    }

    /// <summary>
    /// Returns the body as text even for error status codes. A new HttpClient is created and
    /// disposed on every call.
    /// </summary>
    public async Task<string> GetJsonAsync(string jsonFileUrl)
    {
        using var httpClient = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Get, jsonFileUrl);
        using var response = await httpClient.SendAsync(request);
        var json = await response.Content.ReadAsStringAsync();
        return json;
    }
}
