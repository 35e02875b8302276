/*
 * Sets the application language, or switches it to a chosen Languages value, asynchronously.
 */
using NorroNix.Domain.Enums;
using System.Threading.Tasks;

namespace NorroNix.Services;

public interface ILocalizationService
{
    Task SetApplicationLanguage();
    Task ChangeApplicationLanguage(Languages selectedLanguage);
}
