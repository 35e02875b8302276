namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Values under the current user's registry hive, and reads of the machine hive.
    /// </summary>
    public interface IRegistryService
    {
        void DeleteValue(string path, string name);

        object GetLocalMachineValue(string path, string name);

        object GetValue(string path, string name);

        void SetValue(string path, string name, object value);
    }
}
