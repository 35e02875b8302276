namespace NorroNix.IPC.Dto;

/// <summary>
/// What the client asks the worker service to do.
/// </summary>
public enum IpcRequestType
{
    SetWireGuardConfiguration,
    RemoveWireGuardConfiguration,
    ActivateKillSwitch,
    UpdateKillSwitch,
    DeactivateKillSwitch,
    AddKillSwitchServerIp,
    IsKillSwitchActive
}
