// Stand-in for Nextdata.Extensions (namespace Nextdata.Extensions): the extension methods the app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Nextdata.Extensions
{
    // A number n is the Guid whose first 8 bytes are n (little-endian) and the rest zero,
    // so 1 is 00000001-0000-0000-0000-000000000000.
    public static class GuidExtension
    {
        public static Guid ToGuid(this int value) => ((long)value).ToGuid();

        public static Guid ToGuid(this long value)
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(value).CopyTo(bytes, 0);
            if (!BitConverter.IsLittleEndian) Array.Reverse(bytes, 0, 8);
            return new Guid(bytes);
        }

        public static long ToLong(this Guid value)
        {
            var bytes = value.ToByteArray();
            if (!BitConverter.IsLittleEndian) Array.Reverse(bytes, 0, 8);
            return BitConverter.ToInt64(bytes, 0);
        }

        public static bool In(this Guid value, params Guid[] values) => values.Contains(value);

        public static bool In(this Guid value, IEnumerable<Guid> values) => values.Contains(value);
    }

    public static class DecimalExtension
    {
        public static decimal TruncateDigits(this decimal value, int digits) => Math.Round(value, digits, MidpointRounding.ToZero);
    }

    public static class DoubleExtension
    {
        public static bool IsZero(this double value) => Math.Abs(value) < 1e-9;
    }

    public static class StringExtension
    {
        public static string Truncate(this string value, int maxLength) => value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);

        public static int CompareCaseAndAccentInsensitive(this string value, string other) =>
            CultureInfo.InvariantCulture.CompareInfo.Compare(value, other, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace);
    }

    public static class DateTimeExtension
    {
        // An unset date (DateTime.MinValue) sets no limit. Otherwise the date is valid when it is today
        // or earlier, or, with inverse, today or later (an expiry date not yet passed).
        public static bool IsDateValid(this DateTime value, bool inverse = false) =>
            value == DateTime.MinValue || (inverse ? value.Date >= DateTime.Today : value.Date <= DateTime.Today);
    }

    public static class DictionaryExtension
    {
        public static void AddOrIncrement<TKey>(this IDictionary<TKey, decimal> dictionary, TKey key, decimal value) =>
            dictionary[key] = dictionary.TryGetValue(key, out var current) ? current + value : value;

        public static void AddOrIncrement<TKey>(this IDictionary<TKey, int> dictionary, TKey key, int value) =>
            dictionary[key] = dictionary.TryGetValue(key, out var current) ? current + value : value;
    }

    public static class ObjectExtension
    {
        // Copies every public readable and writable property of source onto target (a shallow copy).
        public static void CopyProperties<T>(this T source, T target)
        {
            foreach (var p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    p.SetValue(target, p.GetValue(source));
        }
    }
}
