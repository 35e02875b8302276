using NorroNix.Connections.IKEv2.Ras.EventArgs;

namespace NorroNix.Connections.IKEv2.Ras.Services.Contracts;

/// <summary>
/// Reports connections that come up or go down on the machine.
/// </summary>
public interface IRasConnectionWatcher
{
	event EventHandler<RasConnectionEventArgs> Connected;

	event EventHandler<RasConnectionEventArgs> Disconnected;

	/// <summary>
	/// The connection this app dialed; its end is reported even if it was never seen coming up.
	/// </summary>
	RasConnectionDto ConnectionDto { get; set; }

	void Start();
}
