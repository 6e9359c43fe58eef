using System;
using ScanCanvas;

namespace RenveLor.Core.Utils
{
    /// <summary>
    /// Extension methods the view models call on strings and enums.
    /// </summary>
    public static class CoreExtensions
    {
        /// <summary>
        /// The string cut to at most maxLength characters; a shorter string is returned as it is.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// The member of T with the same name as value, ignoring case; a name T lacks gives
        /// defaultValue.
        /// </summary>
        public static T ToEnum<T>(this Enum value, T defaultValue = default(T)) where T : struct
        {
            return value.ToString().ToEnum(defaultValue);
        }
    }
}
