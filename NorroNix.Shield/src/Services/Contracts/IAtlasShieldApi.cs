/*
 * Contract for fetching parsed tracker statistics, which AtlasShieldService calls without a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Shield.Dto;

namespace NorroNix.Shield.Services.Contracts;

internal interface IAtlasShieldApi
{
    Task<TrackersInfo?> GetTrackersAsync(CancellationToken token);
}
