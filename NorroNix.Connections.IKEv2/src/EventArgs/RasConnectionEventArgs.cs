/*
 * Wraps the connection that RasConnectionWatcher reports through its Connected and Disconnected
 * events.
 */
namespace NorroNix.Connections.IKEv2.Ras.EventArgs;

public class RasConnectionEventArgs : System.EventArgs
{
	public RasConnectionEventArgs(RasConnectionDto connectionInformation)
	{
		ConnectionInformation = connectionInformation;
	}

	public RasConnectionDto ConnectionInformation { get; }
}
