/*
 * Holds a RAS connection whose identity is its native handle. The constructor rejects a zero
 * handle, a blank entry name or phone-book path, and a null device or options, each with
 * ArgumentNullException. Equality, both operators and the hash compare Handle alone. Two instances
 * from separate enumerations of the same live connection are therefore equal, even if their other
 * fields differ.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using System;



namespace NorroNix.Connections.IKEv2.Ras;

public class RasConnectionDto : IEquatable<RasConnectionDto?>
{
	internal RasConnectionDto(
		IntPtr handle,
		RasDevice device,
		string entryName,
		string phoneBookPath,
		Guid entryId,
		RasConnectionOptions options,
		Luid sessionId,
		Guid correlationId)
	{
		if (handle == IntPtr.Zero)
		{
			throw new ArgumentNullException(nameof(handle));
		}

		if (string.IsNullOrWhiteSpace(entryName))
		{
			throw new ArgumentNullException(nameof(entryName));
		}

		if (string.IsNullOrWhiteSpace(phoneBookPath))
		{
			throw new ArgumentNullException(nameof(phoneBookPath));
		}

		EntryName = entryName;
		PhoneBookPath = phoneBookPath;
		Handle = handle;
		Device = device ?? throw new ArgumentNullException(nameof(device));
		EntryId = entryId;
		Options = options ?? throw new ArgumentNullException(nameof(options));
		SessionId = sessionId;
		CorrelationId = correlationId;
	}

	public Guid CorrelationId { get; }
	public RasDevice Device { get; }
	public Guid EntryId { get; }
	public string EntryName { get; }
	public IntPtr Handle { get; }
	public RasConnectionOptions Options { get; }
	public string PhoneBookPath { get; }
	public Luid SessionId { get; }

	/// <summary>
	/// Two nulls are equal, a single null is not, and otherwise the handle comparison in Equals
	/// decides.
	/// </summary>
	public static bool operator ==(RasConnectionDto? objA, RasConnectionDto? objB)
	{
		if (objA is null && objB is null)
		{
			return true;
		}

		if (objA is null || objB is null)
		{
			return false;
		}

		return objA.Equals(objB);
	}

	public static bool operator !=(RasConnectionDto? objA, RasConnectionDto? objB)
	{
		return !(objA == objB);
	}

	public override bool Equals(object? obj)
	{
		if (obj is not RasConnectionDto other)
		{
			return false;
		}

		return Equals(other);
	}

	public bool Equals(RasConnectionDto? other)
	{
		if (other is null)
		{
			return false;
		}

		return Handle == other.Handle;
	}

	/// <summary>
	/// Hashing only the handle keeps the hash consistent with Equals, so instances work as
	/// dictionary keys.
	/// </summary>
	public override int GetHashCode()
	{
		return Handle.GetHashCode();
	}
}
