/*
 * Wraps the application's isolated storage settings. StoreSetting adds or overwrites a key and
 * saves straight away. TryGetSetting casts a stored value to the requested type, or returns the
 * caller's default and false when the key is absent.
 */
using System;
using System.IO.IsolatedStorage;

namespace Voyager.Utils
{
    public static class AppSettings
    {
        private static IsolatedStorageSettings Settings =
            IsolatedStorageSettings.ApplicationSettings;

        public static void StoreSetting(string settingName, string value)
        {
            StoreSetting<string>(settingName, value);
        }

        public static void StoreSetting<TValue>(string settingName, TValue value)
        {
            if (false == Settings.Contains(settingName))
            {
                Settings.Add(settingName, value);
            }
            else
            {
                Settings[settingName] = value;
            }
            // Saving on every store persists each value at once rather than waiting for the
            // application to close.
            Settings.Save();
        }

        public static bool TryGetSetting<TValue>(string settingName,
            out TValue value, TValue def)
        {
            if (Settings.Contains(settingName))
            {
                // A value stored under another type makes this cast throw instead of falling back
                // to the default.
                value = (TValue)Settings[settingName];
                return true;
            }
            value = def;
            return false;
        }
    }
}
