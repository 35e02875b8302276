/*
 * A single synchronous call that takes a URL string, such as the constants in Urls.
 */
namespace NorroNix.Domain.Services
{
    public interface IBrowserService
    {
        void OpenBrowser(string url);
    }
}
