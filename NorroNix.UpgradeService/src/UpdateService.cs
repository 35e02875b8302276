/*
 * Checks for an available update and installs it. Each known domain's version file is queried in
 * turn. The installer matching the process bitness is downloaded to the temp folder, its signature
 * is checked while it is held open, and then it is launched. Failures are logged, sent to
 * analytics and returned as null or an empty path, which UpdateAsync turns into bus messages.
 * Callers first get a version from GetAvailableVersionAsync and then pass it to UpdateAsync.
 */
using System;
using System.Threading.Tasks;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.UpgradeService.Services;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Services;
using Microsoft.Extensions.Logging;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Services.Implementations;
using NorroNix.Domain.WinTrust;
using Newtonsoft.Json;
using System.IO.Abstractions;
using NorroNix.Domain.Enums;

namespace NorroNix.UpgradeService;

internal class UpdateService(
    ILogger<UpdateService> logger,
    IMessageBus messageBus,
    IInstallerRunner installerRunner,
    IWebClient webClient,
    IOsVersionProvider osVersionProvider,
    IAnalyticsService analyticsService,
    IVerificationService verificationService,
    IFileSystem fileSystem)
    : IUpdateService
{
    public async Task<AvailableVersion> GetAvailableVersionAsync()
    {
        // Domains are tried in enum declaration order, and the first version file that downloads
        // and parses wins. A failing domain falls through to the next, and null is returned when
        // none succeed.
        foreach (var domainName in Enum.GetValues(typeof(DomainName)).Cast<DomainName>())
        {
            var dns = domainName.GetName()!.ToLower();
            var availableVersion = await GetAvailableVersionAsync(dns);
            if (availableVersion != null)
            {
                return availableVersion;
            }
        }

        return null!;
    }
    
    public async Task UpdateAsync(AvailableVersion installUpdateVersion)
    {
        var installerPath = await DownloadAsync(installUpdateVersion);

        if (string.IsNullOrEmpty(installerPath))
        {
            logger.LogWarning("Can not install update, cant retrieve version information or download installer.");
            await messageBus.PublishAsync(new FailedToDownloadInstaller());
            return;
        }

        // The file is held open with read-only sharing until the method ends, so it cannot be
        // replaced between the signature check and the launch. msiexec can still read it.
        await using var fileStream = fileSystem.File.Open(installerPath, FileMode.Open, FileAccess.Read, FileShare.Read);

        // If the signature check fails, the installer is not run and only a
        // FailedToVerifyInstaller message is published.
        if (!verificationService.VerifyFileSignature(installerPath))
        {
            await messageBus.PublishAsync(new FailedToVerifyInstaller());
            return;
        }

        logger.LogInformation("Starting installer.");
        installerRunner.Run(installerPath);
    }

    private async Task<string> DownloadAsync(AvailableVersion version)
    {
        try
        {
            // A 64-bit process gets the X64 entry and any other process gets the X86 entry.
            var installerInfo = osVersionProvider.Is64BitProcess ? version.X64 : version.X86;
            var downloadPath = Path.Combine(Path.GetTempPath(), installerInfo.FileName);
            // A file with the same name already in the temp folder is deleted first, so the
            // downloaded copy replaces it.
            if (File.Exists(downloadPath))
            {
                File.Delete(downloadPath);
            }

            await webClient.DownloadAsync(installerInfo.DownloadUrl, downloadPath);
            return downloadPath;
        }
        catch (Exception e)
        {
            // Any failure, including a missing entry or a download error, yields an empty string,
            // which UpdateAsync treats as a failed download.
            logger.LogError(e, "Download installer failed.");
            await analyticsService.RecordExceptionAsync(e);
            return string.Empty;
        }
    }

    private async Task<AvailableVersion?> GetAvailableVersionAsync(string dns)
    {
        try
        {
            // The host is built from the domain name, for example "norronix" gives
            // downloads.norronix.com.
            var currentVersionJson = await webClient.GetJsonAsync($"https://downloads.{dns}.com/apps/windows/current-version.json");
            var availableVersion = JsonConvert.DeserializeObject<AvailableVersion>(currentVersionJson)!;

            // The version file lists links on norronix.com; for another domain the links are
            // rewritten to that domain, e.g. "downloads.norronix.com" becomes
            // "downloads.{dns}.com".
            if (dns != DomainName.NorroNix.GetName()!.ToLower())
            {
                availableVersion.X64.DownloadUrl = availableVersion.X64.DownloadUrl.Replace("norronix.com", $"{dns}.com");
                availableVersion.X86.DownloadUrl = availableVersion.X86.DownloadUrl.Replace("norronix.com", $"{dns}.com");
            }

            return availableVersion;
        }
        catch (Exception e)
        {
            logger.LogError(e, $"Get available version: Unexpected error occurred. Dns: {dns}");
            await analyticsService.RecordExceptionAsync(e);
            // Errors are swallowed so that the caller can move on to the next domain.
            return null!;
        }
    }
}
