/*
 * Writes an entry to a phone book by mapping a RasEntryDto onto a freshly created native RasEntry
 * and passing it to RasSetEntryProperties; reading is inherited from the base. It keeps its own
 * copies of the dependencies it also hands to the base.
 */
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Extensions;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;
using AutoMapper;



namespace NorroNix.Connections.IKEv2.Ras.Services;

internal class PhoneBookServiceX64 :
	BasePhoneBookService
{
	private readonly IExceptionFactory _exceptionFactory;
	private readonly IMapper _mapper;
	private readonly IRasApi32 _rasApi32;
	private readonly IStructFactory _structFactory;

	public PhoneBookServiceX64(IRasApi32 rasApi32, IMapper mapper, IStructFactory structFactory,
		IExceptionFactory exceptionFactory) : base(rasApi32, mapper, structFactory, exceptionFactory)
	{
		_rasApi32 = rasApi32;
		_mapper = mapper;
		_structFactory = structFactory;
		_exceptionFactory = exceptionFactory;
	}

	public override void CreateOrUpdateEntry(RasEntryDto entry)
	{
		RasEntryDtoShouldNotBeNull(entry);

		var rasEntry = _structFactory.Create<RasEntry>(out var rasEntrySize);
		rasEntry = _mapper.Map(entry, rasEntry);
		// Size is assigned after mapping, so whatever the mapper wrote is replaced by the struct
		// size from the factory, which is the same size passed to the native call.
		rasEntry.Size = rasEntrySize;

		var result = (RasStatusCode)_rasApi32.RasSetEntryProperties(
			entry.PhoneBookPath, entry.EntryName,
			rasEntry, rasEntrySize);

		// A non-success status throws the exception built by the factory, and the entry is not
		// reported as written.
		if (result != RasStatusCode.Success)
		{
			throw _exceptionFactory.Create(result);
		}
	}
}
