namespace NorroNix.Connections.IKEv2.Ras.Dto;

/// <summary>
/// The RASCF flags of a connection (all users, global credentials, owner known, owner match).
/// </summary>
public class RasConnectionOptions
{
	public RasConnectionOptions(int flags)
	{
		Flags = flags;
	}

	public int Flags { get; }
}
