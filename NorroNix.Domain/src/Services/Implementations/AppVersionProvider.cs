using System.Reflection;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// The version of the program that was started, as major.minor.build.
/// </summary>
internal class AppVersionProvider : IAppVersionProvider
{
    public Version Version { get; } = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;

    public string AppVersionString => Version.ToString(3);
}
