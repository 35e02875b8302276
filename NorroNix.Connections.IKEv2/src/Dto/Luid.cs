namespace NorroNix.Connections.IKEv2.Ras.Dto;

/// <summary>
/// A locally unique identifier, laid out as the native LUID.
/// </summary>
public struct Luid
{
	public int LowPart;
	public int HighPart;
}
