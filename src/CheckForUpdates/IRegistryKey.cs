using Microsoft.Win32;

namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// Interface to easily mock the essential methods of the Microsoft.Win32.RegistryKey class.
    /// </summary>
    internal interface IRegistryKey
    {
        string[] GetSubKeyNames();
        object GetValue(string name);
        IRegistryKey OpenSubKey(string name);
    }
}
