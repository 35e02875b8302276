/*
 * Provides one shared instance that finds the application-level ObjectDataProvider named Resources
 * on first use and caches it.
 */
using System.Windows;
using System.Windows.Data;
using NorroNix.Resources.Properties;

namespace NorroNix.Services;

public class ResxProvider
{
    public static ResxProvider Instance { get; set; } = new ResxProvider();

    private ObjectDataProvider _textsProvider;

    /// <summary>
    /// FindResource throws if no resource has that key.
    /// </summary>
    public ObjectDataProvider TextsProvider =>
        _textsProvider ??= (ObjectDataProvider)System.Windows.Application.Current.FindResource("Resources");

    public Resources.Properties.Resources GetTextsResourceInstance()
    {
        return new Resources.Properties.Resources();
    }
}
