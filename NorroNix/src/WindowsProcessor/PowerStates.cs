namespace NorroNix.WindowsProcessor
{
    /// <summary>
    /// Power states available
    /// More information about power states:
    /// <see href="https://docs.microsoft.com/en-us/windows/win32/power/system-power-states"/>
    /// </summary>
    public enum PowerStates
    {
        /// <summary>
        /// Values are the Windows WM_POWERBROADCAST event codes and must keep these exact numbers
        /// to match the wParam.
        /// </summary>
        PowerStatusChanged = 10, // Power status has changed.
        /// <summary>
        /// 18 is 0x12. It is raised on every resume, while ResumeSuspend follows only when a user
        /// is present.
        /// </summary>
        ResumeAutomatic = 18, // Operation is resuming automatically from a low-power state.
        ResumeSuspend = 7, // Operation is resuming from a low-power state.
        SystemSuspend = 4, // The system is suspending operation.
        PowerSettingChanged = 0x8013, // Power setting change event.
    }
}
