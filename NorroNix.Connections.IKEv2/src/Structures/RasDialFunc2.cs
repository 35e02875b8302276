/*
 * Callback shape for RasDial progress notifications; keep any delegate passed to native code
 * referenced while it may fire.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


internal delegate bool RasDialFunc2(
    IntPtr callbackId,
    int subEntry,
    IntPtr rasConn,
    uint message,
    RasConnectionState rasConnState,
    int error,
    int extendedError);
