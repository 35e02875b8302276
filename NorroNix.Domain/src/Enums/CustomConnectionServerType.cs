namespace NorroNix.Enums
{
    /// <summary>
    /// Which of the user's chosen servers a custom server entry is.
    /// </summary>
    public enum CustomConnectionServerType
    {
        AutoConnect,

        QuickConnect
    }
}
