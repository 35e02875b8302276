using NorroNix.Persistence.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace NorroNix.Persistence.Resources;

internal static class DatabaseContext
{
    /// <summary>
    /// Returns the database path under the user's ApplicationData folder in an NorroNix subfolder.
    /// The folder is created first because SQLite does not create missing directories.
    /// </summary>
    public static string GetFilePath()
    {
        var dbFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "NorroNix");

        if (!Directory.Exists(dbFilePath))
        {
            Directory.CreateDirectory(dbFilePath);
        }

        dbFilePath = Path.Combine(dbFilePath, "NorroNix.db");
        return dbFilePath;
    }
}
