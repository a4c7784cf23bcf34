namespace TorroTro.DownloadUpdates
{
    /// <summary>
    /// Chooses which type of IDownloadWrapper to instantiate.
    /// </summary>
    internal interface IDownloadWrapperFactory
    {
        /// <summary>
        /// Creates a new DownloadWrapper to use in the Downloader class.
        /// </summary>
        /// <returns>An object implementing the IDownloadWrapper interface, to use in the Downloader class.</returns>
        IDownloadWrapper CreateDownloadWrapper();
    }
}
