/*
 * Wraps ManualResetEventSlim behind IManualResetEvent, and every call throws once the object is
 * disposed. Wait returns at once when the event is already set, without checking the token.
 * Otherwise it blocks until Set, and cancellation throws OperationCanceledException.
 */
using System.Threading;
using NorroNix.Connections.IKEv2.Ras.Infrastructure;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;



namespace NorroNix.Connections.IKEv2.Ras.Services;

internal class ManualResetEvent :
	DisposableObject,
	IManualResetEvent
{
	private readonly ManualResetEventSlim _waitHandle = new();

	public void Reset()
	{
		GuardMustNotBeDisposed();
		_waitHandle.Reset();
	}

	public void Set()
	{
		GuardMustNotBeDisposed();
		_waitHandle.Set();
	}

	public void Wait(CancellationToken cancellationToken)
	{
		GuardMustNotBeDisposed();

		if (_waitHandle.IsSet)
		{
			return;
		}

		_waitHandle.Wait(cancellationToken);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_waitHandle.Dispose();
		}

		base.Dispose(disposing);
	}
}
