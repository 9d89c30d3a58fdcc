using Microsoft.Win32;

namespace Tester
{
    /// <summary>
    /// Values kept between runs in the registry, under the current user's Software\Tester key.
    /// A value never saved reads as 0 or an empty string.
    /// </summary>
    static class Persist
    {
        const string keyName = @"Software\Tester";

        public static string actualDirectory
        {
            get { return (string)read("actualDirectory", ""); }
            set { write("actualDirectory", value); }
        }

        public static string serialPortName
        {
            get { return (string)read("serialPortName", ""); }
            set { write("serialPortName", value); }
        }

        public static int serialBaudRate
        {
            get { return (int)read("serialBaudRate", 0); }
            set { write("serialBaudRate", value); }
        }

        public static string fileIdName
        {
            get { return (string)read("fileIdName", ""); }
            set { write("fileIdName", value); }
        }

        static object read(string name, object empty)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
            {
                return key == null ? empty : key.GetValue(name, empty);
            }
        }

        static void write(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                key.SetValue(name, value);
            }
        }
    }
}
