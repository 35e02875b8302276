/*
 * Exposes the advapi32 service-control-manager calls as virtual instance methods, each a one-line
 * pass-through to the private NativeMethods declarations. The usual order is: open the manager
 * with OpenSCManager, open or create a service from that handle, then start, query, control,
 * configure or delete it, and close every handle with CloseServiceHandle. Failure shows as false
 * or IntPtr.Zero, with the cause left in the last Win32 error.
 */
using System.Runtime.InteropServices;
using NorroNix.Worker.WireGuard.Native.Contracts;

namespace NorroNix.Worker.WireGuard;

/// <summary>
/// The advapi32 service-control calls, with the types they take. The calls are virtual members so
/// the service manager can be replaced where there is none.
/// </summary>
internal partial class Win32 : IWireGuard32Api
{
    private const string Advapi32 = "advapi32.dll";

    /// <summary>
    /// Holds only AllAccess, passed straight through as the access requested for the manager.
    /// </summary>
    public enum ScmAccessRights
    {
        AllAccess = 0xF003F
    }

    /// <summary>
    /// Holds only AllAccess, passed straight through as the access requested for a service handle.
    /// </summary>
    public enum ServiceAccessRights
    {
        AllAccess = 0xF01FF
    }

    /// <summary>
    /// Stop is the only control sent through ControlService.
    /// </summary>
    public enum ServiceControl
    {
        Stop = 1
    }

    /// <summary>
    /// Only Stopped is named; other states still arrive as unnamed values of this enum in
    /// dwCurrentState.
    /// </summary>
    public enum ServiceState
    {
        Stopped = 1
    }

    /// <summary>
    /// A class, so the call fills the caller's instance and the caller reads it afterwards.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ServiceStatus
    {
        public int dwServiceType;
        public ServiceState dwCurrentState;
        public int dwControlsAccepted;
        public int dwWin32ExitCode;
        public int dwServiceSpecificExitCode;
        public int dwCheckPoint;
        public int dwWaitHint;
    }

    /// <summary>
    /// There are two overloads because each info level takes a different structure; the caller must
    /// pass the ServiceConfigType that matches the structure.
    /// </summary>
    public virtual bool ChangeServiceConfig2(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceSidType lpInfo) =>
        NativeMethods.ChangeServiceConfig2W(hService, dwInfoLevel, ref lpInfo);

    public virtual bool ChangeServiceConfig2(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceDescription lpInfo) =>
        NativeMethods.ChangeServiceConfig2W(hService, dwInfoLevel, ref lpInfo);

    /// <summary>
    /// Closes both manager and service handles; each handle that is opened or created needs one
    /// call.
    /// </summary>
    public virtual bool CloseServiceHandle(IntPtr hSCObject) => NativeMethods.CloseServiceHandle(hSCObject);

    /// <summary>
    /// ControlService fills lpServiceStatus with the service's state after the control is sent.
    /// </summary>
    public virtual bool ControlService(IntPtr hService, ServiceControl dwControl, ServiceStatus lpServiceStatus) =>
        NativeMethods.ControlService(hService, dwControl, lpServiceStatus);

    /// <summary>
    /// Returns IntPtr.Zero on failure, for example when a service of that name already exists; null
    /// strings for the optional arguments are passed as NULL.
    /// </summary>
    public virtual IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName,
        ServiceAccessRights dwDesiredAccess, ServiceType dwServiceType, ServiceStartType dwStartType,
        ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId,
        string lpDependencies, string lpServiceStartName, string lpPassword) =>
        NativeMethods.CreateServiceW(hSCManager, lpServiceName, lpDisplayName, dwDesiredAccess, dwServiceType,
            dwStartType, dwErrorControl, lpBinaryPathName, lpLoadOrderGroup, lpdwTagId, lpDependencies, lpServiceStartName, lpPassword);

    /// <summary>
    /// Marks the service for deletion; it is removed once it has stopped and its handles are
    /// closed.
    /// </summary>
    public virtual bool DeleteService(IntPtr hService) => NativeMethods.DeleteService(hService);

    /// <summary>
    /// Null machine and database names select the local machine and its active database.
    /// </summary>
    public virtual IntPtr OpenSCManager(string? machineName, string? databaseName, ScmAccessRights dwDesiredAccess) =>
        NativeMethods.OpenSCManagerW(machineName, databaseName, dwDesiredAccess);

    public virtual IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceAccessRights dwDesiredAccess) =>
        NativeMethods.OpenServiceW(hSCManager, lpServiceName, dwDesiredAccess);

    /// <summary>
    /// Fills the given instance, so a caller can poll dwCurrentState until it reads Stopped.
    /// </summary>
    public virtual bool QueryServiceStatus(IntPtr hService, ServiceStatus lpServiceStatus) =>
        NativeMethods.QueryServiceStatus(hService, lpServiceStatus);

    /// <summary>
    /// Passing 0 and null starts the service without arguments.
    /// </summary>
    public virtual bool StartService(IntPtr hService, int dwNumServiceArgs, string[] lpServiceArgVectors) =>
        NativeMethods.StartServiceW(hService, dwNumServiceArgs, lpServiceArgVectors);

    private static class NativeMethods
    {
        /// <summary>
        /// SetLastError lets the cause of a false or zero return be read with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport(Advapi32, SetLastError = true)]
        public static extern bool ChangeServiceConfig2W(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceSidType lpInfo);

        [DllImport(Advapi32, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ChangeServiceConfig2W(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceDescription lpInfo);

        [DllImport(Advapi32, SetLastError = true)]
        public static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport(Advapi32, SetLastError = true)]
        public static extern bool ControlService(IntPtr hService, ServiceControl dwControl, [Out] ServiceStatus lpServiceStatus);

        /// <summary>
        /// The entry points are named with W explicitly, so they bind to the wide-character exports
        /// that CharSet.Unicode marshals for.
        /// </summary>
        [DllImport(Advapi32, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateServiceW(IntPtr hSCManager, string lpServiceName, string lpDisplayName,
            ServiceAccessRights dwDesiredAccess, ServiceType dwServiceType, ServiceStartType dwStartType,
            ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId,
            string lpDependencies, string lpServiceStartName, string lpPassword);

        [DllImport(Advapi32, SetLastError = true)]
        public static extern bool DeleteService(IntPtr hService);

        [DllImport(Advapi32, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenSCManagerW(string? machineName, string? databaseName, ScmAccessRights dwDesiredAccess);

        [DllImport(Advapi32, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr OpenServiceW(IntPtr hSCManager, string lpServiceName, ServiceAccessRights dwDesiredAccess);

        [DllImport(Advapi32, SetLastError = true)]
        public static extern bool QueryServiceStatus(IntPtr hService, [Out] ServiceStatus lpServiceStatus);

        [DllImport(Advapi32, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool StartServiceW(IntPtr hService, int dwNumServiceArgs, string[] lpServiceArgVectors);
    }
}
