using System.Reflection;
using TorroTro.Properties;

[assembly: AssemblyCompany(VersionConstants.CompanyName)]
[assembly: AssemblyProduct(VersionConstants.ProductName)]
[assembly: AssemblyTitle(VersionConstants.ProductName)]
[assembly: AssemblyVersion(VersionConstants.CurrentVersion)]
[assembly: AssemblyFileVersion(VersionConstants.CurrentVersion)]
