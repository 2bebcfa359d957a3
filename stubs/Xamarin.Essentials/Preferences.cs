// Stands in for Essentials' Preferences: kept in memory for the life of the process, as the phone
// keeps them while the app is installed.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);
        public static double Get(string key, double defaultValue) => Get<double>(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);
        public static long Get(string key, long defaultValue) => Get<long>(key, defaultValue);
        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static void Set(string key, int value) => Set<int>(key, value);
        public static void Set(string key, double value) => Set<double>(key, value);
        public static void Set(string key, bool value) => Set<bool>(key, value);
        public static void Set(string key, long value) => Set<long>(key, value);
        /// <summary>
        /// A null is kept and read back as null; Essentials removes the key, so Get then gives the
        /// default.
        /// </summary>
        public static void Set(string key, string value) => Set<string>(key, value);

        public static void Clear()
        {
            lock (values) values.Clear();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (values) return values.TryGetValue(key, out var value) ? (T)value : defaultValue;
        }

        private static void Set<T>(string key, T value)
        {
            lock (values) values[key] = value;
        }
    }
}
