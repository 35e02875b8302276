/*
 * Keeps typed values as text in CustomData rows matched by a name taken from a CustomDataName
 * value, loading the whole set for each read, save and delete. Reads convert the stored text back
 * to the requested type and fall back to the type's default on a missing, empty or unparseable
 * value. Saves store the value's ToString output, updating an existing row or inserting a new one.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Persistence;
using NorroNix.Persistence.Dto;

namespace NorroNix.Persistence;

internal class CustomDataService : ICustomDataService
{
    private readonly IRepository<CustomData> _repository;

    public CustomDataService(IRepository<CustomData> repository)
    {
        _repository = repository;
    }

    public async Task<T?> GetAsync<T>(CustomDataName dataName)
    {
        var name = dataName.GetName();

        var customdata = await _repository.GetAsync();

        var value = customdata?.FirstOrDefault(d => d.Name == name)?.Value;

        // A null list, a missing row and empty text all yield default, such as null for a
        // reference type or 0 for int.
        if (string.IsNullOrEmpty(value))
        {
            return default;
        }

        try
        {
            var valueType = typeof(T);

            // Enums are parsed from a member name or numeric text; the parse is case-sensitive, so
            // text that differs only in case fails and lands in the catch.
            if (valueType.IsEnum)
            {
                return (T?)Enum.Parse(valueType, value);
            }

            // Strings come back as stored, DateTime goes through ParseDateTimeString, and other
            // types use Convert.ChangeType; the object cast lets each arm convert to T?.
            return Type.GetTypeCode(valueType) switch
            {
                TypeCode.DateTime => (T?)(object?)value.ParseDateTimeString(),
                TypeCode.String => (T?)(object?)value,
                _ => (T?)Convert.ChangeType(value, valueType),
            };
        }
        catch
        {
            // Any conversion error, such as "abc" read as int, is swallowed and reads as default.
            return default;
        }
    }

    public async Task SaveAsync(CustomDataName dataName, object value)
    {
        var name = Enum.GetName(dataName.GetType(), dataName);

        var customdata = (await _repository.GetAsync())!.FirstOrDefault(d => d.Name == name);

        if (customdata is not null)
        {
            // Update value
            customdata.Value = value.ToString();
            await _repository.UpdateAsync(customdata);
            return;
        }

        // Add new record
        var newData = new CustomData
        {
            Name = name,
            Value = value.ToString()
        };

        await _repository.CreateAsync(newData);
    }


    public async Task DeleteAsync(CustomDataName dataName)
    {
        var name = Enum.GetName(dataName.GetType(), dataName);

        var customData = (await _repository.GetAsync())!.FirstOrDefault(d => d.Name == name);

        if (customData is not null)
        {
            await _repository.RemoveAsync(customData);
        }
    }
}
