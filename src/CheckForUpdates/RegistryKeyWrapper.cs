/*
 * Adapts a Windows RegistryKey to IRegistryKey by forwarding each call, so registry readers can be
 * given a substitute key.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace TorroTro.CheckForUpdates
{
    [ExcludeFromCodeCoverage]
    internal class RegistryKeyWrapper : IRegistryKey
    {
        private readonly RegistryKey _registryKey;

        public RegistryKeyWrapper(RegistryKey registryKey)
        {
            _registryKey = registryKey;
        }

        public string[] GetSubKeyNames()
        {
            return _registryKey.GetSubKeyNames();
        }

        public object GetValue(string name)
        {
            return _registryKey.GetValue(name);
        }

        public IRegistryKey OpenSubKey(string name)
        {
            RegistryKey subRegistryKey = _registryKey.OpenSubKey(name);
            // A missing subkey yields null, not a wrapper around null, so callers can test the
            // result directly.
            return subRegistryKey != null ? new RegistryKeyWrapper(subRegistryKey) : null;
        }
    }
}
