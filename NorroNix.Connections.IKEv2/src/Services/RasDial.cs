/*
 * Runs one dial at a time. DialAsync marks the instance busy and runs Dial on a pool thread. Dial
 * hands OnStateChanged to RasDial, then waits on _completed. The callback fills _error and sets
 * _completed when the dial succeeds, fails or ends. Dial then either throws the stored error or
 * looks the connection up by its handle.
 */
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.EventArgs;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Infrastructure;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Services;

/// <summary>
/// Dials with RasDial and a RasDialFunc2 callback; the task ends when the callback reports the
/// connection up, an error or the end of the connection.
/// </summary>
internal class RasDial :
	DisposableObject,
	IRasDial
{
	/// <summary>
	/// Tells RasDial that the callback argument uses the RasDialFunc2 signature.
	/// </summary>
	private const int RasDialFunc2Type = 2;

	private readonly IManualResetEvent _completed;
	private readonly IExceptionFactory _exceptionFactory;
	private readonly IRasApi32 _rasApi32;
	private readonly IRasEnumConnections _rasEnumConnections;
	private readonly IStructFactory _structFactory;
	// Kept referenced for as long as the native side can call it.
	private RasDialFunc2 _callback;
	private RasDialContext _context;
	/// <summary>
	/// Written by the callback and read by Dial after the wait; 0 means no error.
	/// </summary>
	private int _error;

	public RasDial(IRasApi32 rasApi32, IStructFactory structFactory, IExceptionFactory exceptionFactory,
		IRasEnumConnections rasEnumConnections, IManualResetEvent completed)
	{
		_rasApi32 = rasApi32;
		_structFactory = structFactory;
		_exceptionFactory = exceptionFactory;
		_rasEnumConnections = rasEnumConnections;
		_completed = completed;
	}

	public bool IsBusy { get; private set; }

	public Task<RasConnectionDto> DialAsync(RasDialContext context)
	{
		GuardMustNotBeDisposed();
		lock (SyncRoot)
		{
			// The check and the set are both under the lock, so two callers cannot both start a
			// dial; Dial's finally clears the flag.
			if (IsBusy)
			{
				throw new InvalidOperationException("A dial is already in progress.");
			}

			IsBusy = true;
		}

		return Task.Run(() => Dial(context));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_completed.Dispose();
		}

		base.Dispose(disposing);
	}

	private RasConnectionDto Dial(RasDialContext context)
	{
		var handle = IntPtr.Zero;
		try
		{
			_context = context;
			_error = 0;
			// Clears a Set left over from the previous dial, which would otherwise end this wait
			// at once.
			_completed.Reset();
			_callback = OnStateChanged;

			var extensions = _structFactory.Create<RasDialExtensions>(out _);
			var parameters = _structFactory.Create<RasDialParams>(out _);
			parameters.EntryName = context.EntryName;
			parameters.UserName = context.Credentials.UserName;
			parameters.Password = context.Credentials.Password;
			parameters.Domain = context.Credentials.Domain;

			var result = (RasStatusCode)_rasApi32.RasDial(ref extensions, context.PhoneBookPath, ref parameters,
				RasDialFunc2Type, _callback, ref handle);
			if (result != RasStatusCode.Success)
			{
				throw _exceptionFactory.Create(result);
			}

			_completed.Wait(context.CancellationToken);
			if (_error != 0)
			{
				throw _exceptionFactory.Create((RasStatusCode)_error);
			}

			// First throws if no enumerated connection has this handle, and the catch below then
			// hangs the handle up.
			return _rasEnumConnections.EnumerateConnections().First(c => c.Handle == handle);
		}
		catch
		{
			// A failed or cancelled dial is hung up, so no half-made connection stays behind.
			if (handle != IntPtr.Zero)
			{
				_rasApi32.RasHangUp(handle);
			}

			throw;
		}
		finally
		{
			IsBusy = false;
		}
	}

	private bool OnStateChanged(IntPtr callbackId, int subEntry, IntPtr rasConn, uint message,
		RasConnectionState state, int error, int extendedError)
	{
		_context.OnStateChangedCallback(new StateChangedEventArgs(state));
		// A reported Connected state with error 0 stores 0 and releases the wait. Any nonzero
		// error, in any state, is stored and releases it too.
		if (error != 0 || state is RasConnectionState.Connected or RasConnectionState.Disconnected)
		{
			_error = error;
			_completed.Set();
		}

		// Keeps the callbacks coming for the rest of the dial.
		return true;
	}
}
