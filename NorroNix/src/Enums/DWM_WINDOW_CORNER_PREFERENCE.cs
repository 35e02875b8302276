/*
 * Window corner styles with implicit values 0 to 3, in the order of the Windows DWM enum.
 */
namespace NorroNix.Enums;

public enum DWM_WINDOW_CORNER_PREFERENCE
{
    DWMWCP_DEFAULT,
    DWMWCP_DONOTROUND,
    DWMWCP_ROUND,
    DWMWCP_ROUNDSMALL
}
