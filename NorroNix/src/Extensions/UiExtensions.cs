using System;
using System.Globalization;
using NorroNix.Domain.Enums;

namespace NorroNix.Extensions
{
    internal static class UiExtensions
    {
        /// <summary>
        /// Seconds as "hh:mm:ss", for example 3725 gives "01:02:05".
        /// </summary>
        public static string ToActiveTime(this int seconds) => $"{seconds / 3600:00}:{seconds / 60 % 60:00}:{seconds % 60:00}";

        /// <summary>
        /// How long a notice stays up: two seconds plus 300 ms (about 200 words a minute) per word.
        /// </summary>
        public static int MillisecondsToRead(this string text) => 2000 + text.Split(' ').Length * 300;

        /// <summary>
        /// The culture of each language, the reverse of LocalizationService.ToLanguageEnum.
        /// </summary>
        public static CultureInfo ToLanguageCultureInfo(this Languages language) => new(language switch
        {
            Languages.ChineseSimplified => "zh-CN",
            Languages.ChineseTraditional => "zh-TW",
            Languages.Polish => "pl-PL",
            Languages.Russian => "ru-RU",
            Languages.French => "fr-FR",
            Languages.Japanese => "ja-JP",
            Languages.German => "de-DE",
            Languages.Korean => "ko-KR",
            Languages.Portuguese => "pt-PT",
            Languages.Spanish => "es-ES",
            _ => "en-US"
        });
    }
}
