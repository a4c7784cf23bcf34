/*
 * Contract for listing the installed .NET runtime versions; the add method appends versions found
 * under a registry key to a collection the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorroTro.Utilities
{
    internal interface IDotNetRegistryReader
    {
        IEnumerable<Version> GetInstalledDotNetVersions();
        void AddInstalledDotNetVersion(CheckForUpdates.IRegistryKey parentKey,
            string subVersionName, Collection<Version> installedDotNetVersions);
    }
}
