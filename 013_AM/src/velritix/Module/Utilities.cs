// Registry helpers for the program's settings.
using System;
using System.Text;
using Microsoft.Win32;

namespace velritix
{
    public static class Utilities
    {
        private const string REGISTRY_PATH = @"Software\AspenDesktop";

        public static string ReadRegistryKey(string strName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_PATH))
                return key == null ? null : key.GetValue(strName) as string;
        }

        public static void WriteRegistry(string strName, string strValue)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REGISTRY_PATH))
                key.SetValue(strName, strValue ?? "");
        }

        /// <summary>Keeps a value out of plain sight in the registry (Base64 of its UTF-8 bytes).</summary>
        public static string EncodeParameter(string strValue)
        {
            return string.IsNullOrEmpty(strValue) ? "" : Convert.ToBase64String(Encoding.UTF8.GetBytes(strValue));
        }

        public static string DecodeParameter(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
                return "";
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(strValue));
            }
            catch (FormatException)
            {
                return "";
            }
        }
    }
}
