/*
 * Contract for reading the tracker list and for clearing stored safe-browse data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services;

public interface ISafeBrowseService
{
    Task<IList<Trackers>> GetTrackersAsync();

    Task ClearSafeBrowseDataAsync();
}
