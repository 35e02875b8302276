/*
 * Reads and locates RAS phone-book entries through native RAS calls and leaves writing to
 * subclasses. GetEntries enumerates the entry names of the chosen phone book and drops blank ones.
 * It then fetches each entry's native properties and maps the struct to a RasEntryDto with
 * AutoMapper, restoring the name and path afterwards. Any native status other than success becomes
 * an exception built by the exception factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Extensions;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;
using AutoMapper;



namespace NorroNix.Connections.IKEv2.Ras.Services;

internal abstract class BasePhoneBookService :
	IPhoneBookService
{
	private readonly IExceptionFactory _exceptionFactory;
	private readonly IMapper _mapper;
	private readonly IRasApi32 _rasApi32;
	private readonly IStructFactory _structFactory;

	protected BasePhoneBookService(IRasApi32 rasApi32, IMapper mapper, IStructFactory structFactory,
		IExceptionFactory exceptionFactory)
	{
		_rasApi32 = rasApi32;
		_mapper = mapper;
		_structFactory = structFactory;
		_exceptionFactory = exceptionFactory;
	}

	public abstract void CreateOrUpdateEntry(RasEntryDto entry);

	/// <summary>
	/// The query is lazy: GetEntry runs only as the result is enumerated, so its exceptions surface
	/// at that point, and a FirstOrDefault caller stops fetching after the first match.
	/// </summary>
	public IEnumerable<RasEntryDto> GetEntries(RasPhoneBookType phoneBookType)
	{
		return GetEntryNames(phoneBookType)
			.Where(e => !string.IsNullOrWhiteSpace(e.EntryName))
			.Select(GetEntry);
	}

	/// <summary>
	/// User selects the per-user application data folder and AllUsers the common application data
	/// folder, both with the same relative path; any other value throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public string GetPhoneBookPath(RasPhoneBookType phoneBookType)
	{
		var path = "Microsoft\\Network\\Connections\\Pbk\\rasphone.pbk";

		return phoneBookType switch
		{
			RasPhoneBookType.User => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				path),
			RasPhoneBookType.AllUsers => Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), path),
			_ => throw new ArgumentOutOfRangeException(nameof(phoneBookType), phoneBookType, null)
		};
	}

	protected void RasEntryDtoShouldNotBeNull(RasEntryDto rasEntry)
	{
		if (rasEntry == null)
		{
			throw new ArgumentNullException(nameof(rasEntry));
		}
	}

	private RasEntryDto GetEntry(RasEntryName rasEntryName)
	{
		// The struct is created together with its size, and both are passed by ref to the native
		// call.
		var entry = _structFactory.Create<RasEntry>(out var entrySize);
		var result = (RasStatusCode)_rasApi32.RasGetEntryProperties(
			rasEntryName.PhoneBookPath,
			rasEntryName.EntryName,
			ref entry,
			ref entrySize);

		if (result != RasStatusCode.Success)
		{
			throw _exceptionFactory.Create(result);
		}

		var rasEntryDto = _mapper.Map<RasEntryDto>(entry);
		// Name and path are taken from the enumerated name after mapping, overwriting whatever the
		// mapper set.
		rasEntryDto.EntryName = rasEntryName.EntryName;
		rasEntryDto.PhoneBookPath = rasEntryName.PhoneBookPath;

		return rasEntryDto;
	}

	private RasEntryName[] GetEntryNames(RasPhoneBookType phoneBookType)
	{
		RasEntryName[] entries;
		// Starts with room for one entry. On BufferTooSmall it allocates again using the count the
		// call left in entryCount and retries. Any other error throws.
		int entryCount = 1;
		bool bufferTooSmall;

		do
		{
			bufferTooSmall = false;
			entries = _structFactory.CreateArray<RasEntryName>(entryCount, out var bufferSize);
			var result = (RasStatusCode)_rasApi32.RasEnumEntries(
				GetPhoneBookPath(phoneBookType),
				entries,
				ref bufferSize,
				ref entryCount);

			if (result == RasStatusCode.BufferTooSmall)
			{
				bufferTooSmall = true;
			}
			else if (result != RasStatusCode.Success)
			{
				throw _exceptionFactory.Create(result);
			}
		} while (bufferTooSmall);

		return entries;
	}
}
