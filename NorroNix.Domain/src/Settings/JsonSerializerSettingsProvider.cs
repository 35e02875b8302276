using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace NorroNix.Domain.Settings
{
    /// <summary>
    /// Serializer settings shared by the backend clients, whose JSON names are snake_case.
    /// </summary>
    public static class JsonSerializerSettingsProvider
    {
        /// <summary>
        /// Dictionary keys, such as event parameters, keep their own names.
        /// </summary>
        public static JsonSerializerSettings SnakeCaseSerializer { get; } = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new SnakeCaseNamingStrategy { ProcessDictionaryKeys = false }
            }
        };
    }
}
