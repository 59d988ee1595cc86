/*
 * Reads, writes and deletes single registry values under HKEY_LOCAL_MACHINE, opening and disposing
 * the subkey on every call.
 */
using System;
using Microsoft.Win32;

namespace RENSATRA.QQAssistant.Core.Util
{
    public static class ConfigRegistry
    {
        public enum RegistryRootKeyNameEnum
        {
            LOCAL_MACHINE
        }

        private static RegistryKey Root(RegistryRootKeyNameEnum root)
        {
            // LOCAL_MACHINE is the only root the program uses.
            return Registry.LocalMachine;
        }

        /// <summary>
        /// A missing key or value gives defaultValue.
        /// </summary>
        public static T GetRegistryValue<T>(RegistryRootKeyNameEnum root, string subKey, string name, T defaultValue)
        {
            using (RegistryKey key = Root(root).OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(name);
                // The stored object is converted to T, so a DWORD read as string gives its digits;
                // a value that cannot convert throws.
                return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        public static void SetRegistryValue(RegistryRootKeyNameEnum root, string subKey, string name, object value)
        {
            // CreateSubKey opens the key for writing and creates any missing part of the path.
            using (RegistryKey key = Root(root).CreateSubKey(subKey))
            {
                key.SetValue(name, value);
            }
        }

        public static void DelRegistryValue(RegistryRootKeyNameEnum root, string subKey, string name)
        {
            // Opened writable; a missing subkey is left alone, and DeleteValue with false ignores
            // a missing value.
            using (RegistryKey key = Root(root).OpenSubKey(subKey, true))
            {
                if (key != null)
                {
                    key.DeleteValue(name, false);
                }
            }
        }
    }
}
