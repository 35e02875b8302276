using NorroNix.Connections.IKEv2.Ras.Enums;

namespace NorroNix.Connections.IKEv2.Ras.EventArgs;

/// <summary>
/// One state reported by the dial callback.
/// </summary>
public class StateChangedEventArgs : System.EventArgs
{
	public StateChangedEventArgs(RasConnectionState state)
	{
		State = state;
	}

	public RasConnectionState State { get; }
}
