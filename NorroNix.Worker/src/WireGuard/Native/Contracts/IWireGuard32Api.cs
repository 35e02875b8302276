/*
 * Declares the service control manager calls used to install and remove the tunnel service, shaped
 * after the Win32 advapi32 functions. They cover opening the manager and a service, creating,
 * configuring, starting, stopping, querying and deleting services, and closing handles.
 * WireGuardService treats a zero handle or a false result as failure and reads the reason from
 * Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;
using static NorroNix.Worker.WireGuard.Win32;
using NorroNix.Worker.WireGuard.Structures;

namespace NorroNix.Worker.WireGuard.Native.Contracts;

internal interface IWireGuard32Api
{
    /// <summary>
    /// Overload for the SidInfo level, which passes a ServiceSidType value by reference.
    /// </summary>
    bool ChangeServiceConfig2(
        IntPtr hService,
        ServiceConfigType dwInfoLevel,
        [MarshalAs(UnmanagedType.Struct)] ref ServiceSidType lpInfo);

    /// <summary>
    /// Overload for the Description level, which passes a ServiceDescription by reference.
    /// </summary>
    bool ChangeServiceConfig2(
        IntPtr hService,
        ServiceConfigType dwInfoLevel,
        [MarshalAs(UnmanagedType.Struct)] ref ServiceDescription lpInfo);

    /// <summary>
    /// Every handle returned by OpenSCManager, OpenService or CreateService is closed through this
    /// call.
    /// </summary>
    bool CloseServiceHandle(IntPtr hSCObject);

    bool ControlService(
        IntPtr hService,
        ServiceControl dwControl,
        ServiceStatus lpServiceStatus);

    IntPtr CreateService(
        IntPtr hSCManager,
        string lpServiceName,
        string lpDisplayName,
        ServiceAccessRights dwDesiredAccess,
        ServiceType dwServiceType,
        ServiceStartType dwStartType,
        ServiceError dwErrorControl,
        string lpBinaryPathName,
        string lpLoadOrderGroup,
        IntPtr lpdwTagId,
        string lpDependencies,
        string lpServiceStartName,
        string lpPassword);

    bool DeleteService(IntPtr hService);

    IntPtr OpenSCManager(
        string? machineName,
        string? databaseName,
        ScmAccessRights dwDesiredAccess);

    IntPtr OpenService(
        IntPtr hSCManager,
        string lpServiceName,
        ServiceAccessRights dwDesiredAccess);

    bool QueryServiceStatus(
        IntPtr hService,
        ServiceStatus lpServiceStatus);

    bool StartService(
        IntPtr hService,
        int dwNumServiceArgs,
        string[] lpServiceArgVectors);
}
