using System;

namespace TorroTro
{
    /// <summary>
    /// This class contains the product's name and current version when the application was initially built.
    /// This class is required by the <c>CheckForUpdates</c> method.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// Creates a new instance of the ProductInfo class.
        /// </summary>
        /// <param name="product">The unique name of the product.</param>
        /// <param name="currentVersion">The current version number of the currently running product.</param>
        public ProductInfo(string product, Version currentVersion)
        {
            if (string.IsNullOrWhiteSpace(product))
                throw new ArgumentException(nameof(product));

            Product = product;
            CurrentVersion = currentVersion ?? throw new ArgumentException(nameof(currentVersion));
        }

        /// <summary>
        /// The string of the product being checked. It is used by the server to determine upgrades.
        /// </summary>
        public string Product { get; }

        /// <summary>
        /// The Version object will be matched against any new updates found in the database.
        /// </summary>
        public Version CurrentVersion { get; }
    }
}
