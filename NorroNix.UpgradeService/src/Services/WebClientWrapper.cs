/*
 * Implements the download contract with System.Net.WebClient, creating and disposing a new client
 * for each call.
 */
using System.Net;
using System.Threading.Tasks;

namespace NorroNix.UpgradeService.Services {
  public class WebClientWrapper : IWebClient {
    public async Task DownloadAsync(string fileUrl, string filePath) {
      using WebClient webClient = new WebClient();
      // Awaiting here keeps the client alive until the transfer finishes, before the using
      // declaration disposes it.
      await webClient.DownloadFileTaskAsync(fileUrl, filePath);
    }

    public async Task<string> GetJsonAsync(string jsonFileUrl) {
      using WebClient webClient = new WebClient();
      return await webClient.DownloadStringTaskAsync(jsonFileUrl);
    }
  }
}
