/*
 * Only one DWM attribute; its value 33 is set explicitly to match the Windows attribute of that
 * name.
 */
namespace NorroNix.Enums;

public enum DWMWINDOWATTRIBUTE
{
    DWMWA_WINDOW_CORNER_PREFERENCE = 33
}
