using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Win32;
using TorroTro.CheckForUpdates;

namespace TorroTro.Utilities
{
    /// <summary>
    /// Implements the IDotNetRegistryReader to find installed dotnet versions.
    /// </summary>
    internal class DotNetRegistryReader : IDotNetRegistryReader
    {
        internal IRegistryKey DotnetRegistryKey;

        [ExcludeFromCodeCoverage]
        public DotNetRegistryReader()
        {
            RegistryKey nDotNetRegistry = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
            if (nDotNetRegistry != null)
            {
                DotnetRegistryKey = new RegistryKeyWrapper(nDotNetRegistry);
            }
        }
        
        /// <summary>
        /// Finds all installed dotnet versions.
        /// </summary>
        /// <returns>An enumerable series of versions for which dotnet is installed.</returns>
        public IEnumerable<Version> GetInstalledDotNetVersions()
        {
            Collection<Version> installedDotNetVersions = new Collection<Version>();

            if (DotnetRegistryKey == null)
            {
                return installedDotNetVersions;
            }

            // Get the subkeys under the base key, which denote different versions of dotnet
            string[] subKeys = DotnetRegistryKey.GetSubKeyNames();

            foreach (string subKey in subKeys)
            {
                // Add the version under the subkeys, which will be named something like "v4.6.2", "v4.7.1", etc.
                AddInstalledDotNetVersion(DotnetRegistryKey.OpenSubKey(subKey), subKey, installedDotNetVersions);

                // Some versions will be stored under the subkeys of main versions as well,
                // (for example, under "v4" as "full" or "client").
                IRegistryKey versionParentKey = DotnetRegistryKey.OpenSubKey(subKey);
                if (versionParentKey != null)
                {
                    AddInstalledDotNetVersion(versionParentKey.OpenSubKey("Client"), subKey, installedDotNetVersions);
                    AddInstalledDotNetVersion(versionParentKey.OpenSubKey("Full"), subKey, installedDotNetVersions);
                }
            }

            return installedDotNetVersions;
        }

        public void AddInstalledDotNetVersion(IRegistryKey parentKey, string subVersionName, Collection<Version> installedDotNetVersions)
        {
            // Ensure the version param key exists, and if it does retrieve its "Install" value
            // to check if dotnet is installed (even if for some reason its version is "lower" than this .csproj's 
            // version and therefore it could not have built the app
            if (parentKey == null || Convert.ToString(parentKey.GetValue("Install"), CultureInfo.InvariantCulture) != "1")
            {
                return;
            }

            // First, get the most definitive version number, under a key "Version" under this key
            // If it does not exist, retrieve it from the subKey's name (so V4.8, version 4.7.1, etc.)
            if (!Version.TryParse(Convert.ToString(parentKey.GetValue("Version"), CultureInfo.InvariantCulture), out Version installedVersion) &&
                !Version.TryParse(subVersionName.Replace("v", ""), out installedVersion))
            {
                return;
            }

            // If the selected version is not already in the list, add it to the collection,
            // which will be returned from this method.
            if (!installedDotNetVersions.Contains(installedVersion))
            {
                installedDotNetVersions.Add(installedVersion);
            }
        }
    }
}
