using System.IO;

namespace NorroNix.Connections.IKEv2.Ras.Infrastructure;

/// <summary>
/// Base of the components that raise events; a failure they cannot throw goes out as Error.
/// </summary>
public abstract class RasComponentBase : DisposableObject
{
	public event EventHandler<ErrorEventArgs> Error;

	protected void RaiseEvent<T>(EventHandler<T> handler, T e)
	{
		handler?.Invoke(this, e);
	}

	protected void RaiseErrorEvent(ErrorEventArgs e)
	{
		RaiseEvent(Error, e);
	}
}
