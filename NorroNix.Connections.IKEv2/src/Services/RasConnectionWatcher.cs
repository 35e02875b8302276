/*
 * Reports RAS connections coming up and going down. Start runs Watch on a long-running task. Watch
 * registers a native notification on an AutoResetEvent, takes a snapshot of connections, then
 * waits for either that event or the stop token. On each signal it compares a fresh list with the
 * previous one and raises events for the differences. Dispose cancels the token, which ends the
 * loop.
 */
using System.IO;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.EventArgs;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Infrastructure;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;
using Microsoft.Extensions.Logging;

namespace NorroNix.Connections.IKEv2.Ras.Services;

/// <summary>
/// Asks RasConnectionNotification to signal an event when any connection comes up or goes down,
/// and compares the connection list before and after each signal.
/// </summary>
internal class RasConnectionWatcher :
	RasComponentBase,
	IRasConnectionWatcher
{
	private readonly IExceptionFactory _exceptionFactory;
	private readonly ILogger<RasConnectionWatcher> _logger;
	private readonly IRasApi32 _rasApi32;
	private readonly IRasEnumConnections _rasEnumConnections;
	/// <summary>
	/// Only Dispose cancels this. Its wait handle is the second handle Watch waits on, so
	/// cancelling it ends the loop.
	/// </summary>
	private readonly CancellationTokenSource _stop = new();

	public RasConnectionWatcher(IRasApi32 rasApi32, IRasEnumConnections rasEnumConnections,
		IExceptionFactory exceptionFactory, ILogger<RasConnectionWatcher> logger)
	{
		_rasApi32 = rasApi32;
		_rasEnumConnections = rasEnumConnections;
		_exceptionFactory = exceptionFactory;
		_logger = logger;
	}

	public event EventHandler<RasConnectionEventArgs> Connected;
	public event EventHandler<RasConnectionEventArgs> Disconnected;

	/// <summary>
	/// Set from outside. Once it is missing from a fresh list it is reported as disconnected, even
	/// if no snapshot ever held it, and it is then cleared.
	/// </summary>
	public RasConnectionDto ConnectionDto { get; set; }

	/// <summary>
	/// Watches on a thread of its own, so a failure there (no rasapi32 on the machine) is logged
	/// and does not reach the caller.
	/// </summary>
	public void Start()
	{
		GuardMustNotBeDisposed();
		Task.Factory.StartNew(Watch, TaskCreationOptions.LongRunning);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_stop.Cancel();
		}

		base.Dispose(disposing);
	}

	private void Watch()
	{
		try
		{
			using var signal = new AutoResetEvent(false);
			var result = (RasStatusCode)_rasApi32.RasConnectionNotification(Constants.InvalidHandleValue,
				signal.SafeWaitHandle.DangerousGetHandle(), RASCN.Connection | RASCN.Disconnection);
			if (result != RasStatusCode.Success)
			{
				throw _exceptionFactory.Create(result);
			}

			var known = _rasEnumConnections.EnumerateConnections().ToList();
			// WaitAny returns 0 when the notification fired and 1 when the stop token was
			// cancelled, and only 0 keeps looping. The AutoResetEvent resets itself, and several
			// changes between waits are caught by one comparison.
			while (WaitHandle.WaitAny(new[] { signal, _stop.Token.WaitHandle }) == 0)
			{
				var live = _rasEnumConnections.EnumerateConnections().ToList();
				// Example: known holds A and B and live holds B and C, so C raises Connected and A
				// raises Disconnected; matching uses RasConnectionDto's equality.
				foreach (var connection in live.Except(known))
				{
					RaiseEvent(Connected, new RasConnectionEventArgs(connection));
				}

				foreach (var connection in known.Append(ConnectionDto).Where(c => c != null).Distinct().Except(live))
				{
					RaiseEvent(Disconnected, new RasConnectionEventArgs(connection));
				}

				if (!live.Contains(ConnectionDto))
				{
					ConnectionDto = null;
				}

				known = live;
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Watching RAS connections failed.");
			RaiseErrorEvent(new ErrorEventArgs(ex));
		}
	}
}
