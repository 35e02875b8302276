/*
 * Three display states for a button; Disconnected, value 0, is the default.
 */
namespace NorroNix.Enums;

public enum ButtonState
{
    Disconnected,
    Connected,
    Spinning
}
