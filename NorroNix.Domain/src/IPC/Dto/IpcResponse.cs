namespace NorroNix.IPC.Dto;

/// <summary>
/// The worker's reply: success, or the error text; IsKillSwitchActive answers that request.
/// </summary>
public class IpcResponse
{
    public string Error { get; set; }

    public bool IsKillSwitchActive { get; set; }

    public bool IsSuccess { get; set; }
}
