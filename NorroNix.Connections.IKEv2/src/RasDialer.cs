/*
 * Turns a phone-book entry and a credential into a dial request for the wrapped IRasDial, and
 * forwards its progress as StateChanged events. ConnectAsync checks its arguments and disposal,
 * then packs the entry's path and name, the credentials, the token, the shared Options and the
 * raise callback into a RasDialContext. It returns the dial task unchanged. Disposing the dialer
 * also disposes the wrapped dial.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.EventArgs;
using NorroNix.Connections.IKEv2.Ras.Infrastructure;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;



namespace NorroNix.Connections.IKEv2.Ras;

internal class RasDialer :
	RasComponentBase,
	IRasDialer
{
	private readonly IRasDial _rasDial;

	public RasDialer(IRasDial rasDial)
	{
		_rasDial = rasDial;
	}

	public event EventHandler<StateChangedEventArgs> StateChanged;
	/// <summary>
	/// One instance is passed to every dial, so changing it affects all later ConnectAsync calls.
	/// </summary>
	public RasDialerOptions Options { get; } = new RasDialerOptions();

	public bool IsBusy
	{
		get
		{
			return _rasDial.IsBusy;
		}
	}

	public Task<RasConnectionDto> ConnectAsync(RasEntryDto rasEntry, NetworkCredential credential,
		CancellationToken cancellationToken)
	{
		RasEntryShouldNotBeNull(rasEntry);
		CredentialShouldNotBeNull(credential);
		GuardMustNotBeDisposed();

		var context = new RasDialContext
		{
			PhoneBookPath = rasEntry.PhoneBookPath,
			EntryName = rasEntry.EntryName,
			Credentials = credential,
			CancellationToken = cancellationToken,
			Options = Options,
			OnStateChangedCallback = RaiseStateChangedEvent
		};

		return _rasDial.DialAsync(context);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_rasDial.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Called back by the dial for each state. An exception from a subscriber is caught and sent to
	/// the error event instead of propagating into the dial.
	/// </summary>
	protected void RaiseStateChangedEvent(StateChangedEventArgs e)
	{
		if (e is null)
		{
			throw new ArgumentNullException(nameof(e));
		}

		try
		{
			RaiseEvent(StateChanged, e);
		}
		catch (Exception ex)
		{
			RaiseErrorEvent(new ErrorEventArgs(ex));
		}
	}

	private void CredentialShouldNotBeNull(NetworkCredential credential)
	{
		if (credential == null)
		{
			throw new ArgumentNullException(nameof(credential));
		}
	}

	private void RasEntryShouldNotBeNull(RasEntryDto rasEntry)
	{
		if (rasEntry == null)
		{
			throw new ArgumentNullException(nameof(rasEntry));
		}
	}
}
