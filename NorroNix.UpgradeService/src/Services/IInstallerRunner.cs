/*
 * Declares the contract for starting an installer from a file path.
 */
namespace NorroNix.UpgradeService.Services;

internal interface IInstallerRunner
{
    void Run(string installerPath);    
}
