/*
 * Every read, write and delete works under HKEY_CURRENT_USER except GetLocalMachineValue, which
 * reads HKEY_LOCAL_MACHINE; each call opens and disposes its own key.
 */
using Microsoft.Win32;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Reads and writes values in the Windows registry.
/// </summary>
internal class RegistryService : IRegistryService
{
    public void DeleteValue(string path, string name)
    {
        using var key = Registry.CurrentUser.OpenSubKey(path, true);
        // A missing key or value is ignored: the key may be null, and DeleteValue is told not to
        // throw.
        key?.DeleteValue(name, false);
    }

    public object GetLocalMachineValue(string path, string name)
    {
        using var key = Registry.LocalMachine.OpenSubKey(path);
        // Null when the key or the value does not exist.
        return key?.GetValue(name);
    }

    public object GetValue(string path, string name)
    {
        using var key = Registry.CurrentUser.OpenSubKey(path);
        return key?.GetValue(name);
    }

    public void SetValue(string path, string name, object value)
    {
        using var key = Registry.CurrentUser.CreateSubKey(path);
        // CreateSubKey opens the key, or creates any missing part of the path, before the value is
        // written.
        key.SetValue(name, value);
    }
}
