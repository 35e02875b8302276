/*
 * Four states for a power button: connected at launch, disconnected, connected, spinning.
 */
namespace NorroNix.Domain.Enums;

public enum PowerButtonState
{
    OnLaunchConnected,
    Disconnected,
    Connected,
    Spinning,
}
