/*
 * The contract for starting and stopping the power-event subscription that PowerManagementService
 * implements.
 */
namespace NorroNix.WindowsProcessor
{
    public interface IPowerManagementService
    {
        void Register();
        void UnRegister();
    }
}
