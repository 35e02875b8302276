/*
 * Describes downloading a URL to a local file and fetching text.
 */
using System.Threading.Tasks;

namespace NorroNix.UpgradeService.Services {
  public interface IWebClient {
    Task DownloadAsync(string fileUrl, string filePath);

    Task<string> GetJsonAsync(string jsonFileUrl);
  }
}
