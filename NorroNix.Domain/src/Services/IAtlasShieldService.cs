using System.Collections.Generic;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services;

/// <summary>
/// Tracker data access.
/// </summary>
public interface IAtlasShieldService
{
    /// <summary>
    /// Removes all tracker relevant data.
    /// </summary>
    /// <returns>Task.</returns>
    Task ClearDataAsync();

    /// <summary>
    /// Trackers fetched now, unlike GetStoredTrackers, which reads stored data.
    /// </summary>
    Task<IList<Trackers>> GetTrackersAsync();
    
    Task<List<Trackers>> GetStoredTrackers();
}
