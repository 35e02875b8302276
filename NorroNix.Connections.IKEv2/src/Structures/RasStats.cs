/*
 * Reports link counters as 15 four-byte fields, 60 bytes with no padding; without a StructLayout
 * attribute the struct stays sequential by default.
 */
using NorroNix.Connections.IKEv2.Ras.Native.Attributes;

namespace NorroNix.Connections.IKEv2.Ras.Structures;


internal struct RasStats
{
    #region Properties

    [SizeOf]
    public int Size;

    /// <summary>
    /// uint caps these counts at 4,294,967,295, which is about 4 GiB of bytes.
    /// </summary>
    public uint BytesXmited;

    public uint BytesRcved;

    public uint FramesXmited;

    public uint FramesRcved;

    public uint CrcErr;

    public uint TimeoutErr;

    public uint AlignmentErr;

    public uint HardwareOverrunErr;

    public uint FramingErr;

    public uint BufferOverrunErr;

    public uint CompressionRatioIn;

    public uint CompressionRatioOut;

    public uint Bps;

    public uint ConnectDuration;

    #endregion
}
