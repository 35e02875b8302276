/*
 * Supported interface languages, each tagged with a resource key formed as "Local" plus the
 * language name, for example LocalFrench. Members are in alphabetical order by English name, with
 * implicit values 0 to 10. Adding a language in alphabetical position shifts the numbers of every
 * later member.
 */
using NorroNix.Domain.Enums.Converters;
using NorroNix.Domain.Enums.Settings;
using NorroNix.Resources.Properties;
using System.ComponentModel;

namespace NorroNix.Domain.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum Languages
    {
        [LocalizedDescription("LocalChineseSimplified", typeof(Resources.Properties.Resources))]
        ChineseSimplified,

        [LocalizedDescription("LocalChineseTraditional", typeof(Resources.Properties.Resources))]
        ChineseTraditional,

        /// <summary>
        /// English is 2, not 0, so a default-initialized Languages value is ChineseSimplified
        /// rather than English.
        /// </summary>
        [LocalizedDescription("LocalEnglish", typeof(Resources.Properties.Resources))]
        English,

        [LocalizedDescription("LocalFrench", typeof(Resources.Properties.Resources))]
        French,

        [LocalizedDescription("LocalGerman", typeof(Resources.Properties.Resources))]
        German,

        [LocalizedDescription("LocalJapanese", typeof(Resources.Properties.Resources))]
        Japanese,

        [LocalizedDescription("LocalKorean", typeof(Resources.Properties.Resources))]
        Korean,

        [LocalizedDescription("LocalPolish", typeof(Resources.Properties.Resources))]
        Polish,

        [LocalizedDescription("LocalPortuguese", typeof(Resources.Properties.Resources))]
        Portuguese,

        [LocalizedDescription("LocalRussian", typeof(Resources.Properties.Resources))]
        Russian,

        [LocalizedDescription("LocalSpanish", typeof(Resources.Properties.Resources))]
        Spanish,
    }
}
