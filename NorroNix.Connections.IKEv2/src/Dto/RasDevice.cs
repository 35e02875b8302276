namespace NorroNix.Connections.IKEv2.Ras.Dto;

/// <summary>
/// The device a connection runs over, such as "vpn" / "WAN Miniport (IKEv2)".
/// </summary>
public class RasDevice
{
	public RasDevice(string name, string deviceType)
	{
		Name = name;
		DeviceType = deviceType;
	}

	public string DeviceType { get; }
	public string Name { get; }
}
