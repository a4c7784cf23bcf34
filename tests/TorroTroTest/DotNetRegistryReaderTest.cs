/*
 * Checks how a .NET registry reader turns a tree of framework keys into installed versions,
 * without touching a real registry. A nested fake key implements IRegistryKey over two in-memory
 * dictionaries. The test builds a tree of version subkeys, gives it to the reader through
 * DotnetRegistryKey, and compares the versions returned with an expected list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroTro.CheckForUpdates;
using TorroTro.Utilities;
using Xunit;

namespace TorroTroTest
{
    public class DotNetRegistryReaderTest
    {
        /// <summary>
        /// Assigning through the indexer sorts each entry: a Key value becomes a subkey and
        /// anything else becomes a named value. Lookups of absent names return null rather than
        /// throwing.
        /// </summary>
        private sealed class Key : IRegistryKey
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            private readonly Dictionary<string, Key> _subKeys = new Dictionary<string, Key>();

            internal object this[string name]
            {
                set
                {
                    if (value is Key key)
                    {
                        _subKeys[name] = key;
                    }
                    else
                    {
                        _values[name] = value;
                    }
                }
            }

            public string[] GetSubKeyNames() => _subKeys.Keys.ToArray();

            public object GetValue(string name) => _values.TryGetValue(name, out object value) ? value : null;

            public IRegistryKey OpenSubKey(string name) => _subKeys.TryGetValue(name, out Key key) ? key : null;
        }

        [Fact]
        public void InstalledVersionsComeFromVersionValuesKeyNamesAndClientOrFullSubkeys()
        {
            // The expected list leaves out v1.1.4322, whose Install is 0, and v4.0, which has only
            // a default value. v3.5 has no Version value and still yields 3.5, and v4's Client and
            // Full subkeys each give their own version.
            var ndp = new Key
            {
                ["v1.1.4322"] = new Key { ["Install"] = 0, ["Version"] = "1.1.4322.573" },
                ["v2.0.50727"] = new Key { ["Install"] = 1, ["Version"] = "2.0.50727.4927" },
                ["v3.5"] = new Key { ["Install"] = 1 },
                ["v4"] = new Key
                {
                    ["Client"] = new Key { ["Install"] = 1, ["Version"] = "4.8.03761" },
                    ["Full"] = new Key { ["Install"] = 1, ["Version"] = "4.8.09032" }
                },
                ["v4.0"] = new Key { [""] = "deprecated" }
            };
            var reader = new DotNetRegistryReader { DotnetRegistryKey = ndp };

            // The result is sorted before it is compared, so the test does not depend on subkey
            // enumeration order. "4.8.03761" parses to 4.8.3761, because Version drops leading
            // zeros.
            Assert.Equal(
                new[] { new Version(2, 0, 50727, 4927), new Version(3, 5), new Version(4, 8, 3761), new Version(4, 8, 9032) },
                reader.GetInstalledDotNetVersions().OrderBy(version => version));
        }
    }
}
