/*
 * Changes the application appearance and applies a theme, each through its own call.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Services
{
    public interface IAppAppearanceService
    {
        void SetApplicationAppearance(AppAppearance appAppearance);
        void ApplyTheme();
    }
}
