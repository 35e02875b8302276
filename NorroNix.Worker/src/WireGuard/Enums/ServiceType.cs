/*
 * Service types for CreateService; Win32OwnProcess runs the service in its own process.
 */
using System;

namespace NorroNix.Worker.WireGuard;

internal partial class Win32
{
[Flags]
public enum ServiceType
{
    KernelDriver = 1,
    FileSystemDriver = 2,
    Win32OwnProcess = 16,
    Win32ShareProcess = 32,
    InteractiveProcess = 256
}
}
