using System;

namespace NorroNix.Domain.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's exact name; stored keys and host names are built from it.
        /// </summary>
        public static string GetName(this Enum value)
        {
            return Enum.GetName(value.GetType(), value);
        }
    }
}
