using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    /// A container for storing download options.
    /// </summary>
    public sealed class DownloadOptions
    {
        /// <summary>
        /// A required property that is the folder that will contain the downloaded installer.
        /// </summary>
        public string DownloadLocation { get; }
        
        /// <summary>
        /// A property that prioritizes the download. The default is false.
        /// </summary>
        public bool HighPriority { get; }
        
        /// <summary>
        /// When true, allows a download to start while on a metered connection. The default is false, meaning a download will fail if the user is Windows Store App metered.
        /// </summary>
        public bool AllowDownloadingOverMeteredConnection { get; }

        /// <summary>
        /// When true, automatic retry of the download will be disabled. The default is false, meaning that if the download encounters a situation where it cannot complete, it will be retried automatically once a minute for the job's duration.
        /// </summary>
        public bool DisableAutomaticRetry { get; set; }

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return "Download Options:\n" +
                $"  Download Location: {DownloadLocation}\n"+
                $"  High Priority: {HighPriority}\n" +
                $"  Allow Download Over Metered Connection: {AllowDownloadingOverMeteredConnection}\n" +
                $"  Disable Automatic Retry: {DisableAutomaticRetry}\n"+
                $"  Proxy List: {ProxyList}\n";
        }

        /// <summary>
        /// Sets the default value to be an empty string. If this value is set, it must contain a semicolon-separated list of fully-qualified
        ///  domain names or IP addresses of proxy servers that BITS can use when transferring a file. 
        ///  
        ///  For example, "myproxy.example;203.0.113.23"
        /// 
        ///  If this property is empty, then no proxy list will be used.
        ///  
        ///  Requires the client's OS to be Windows Vista SP2 or higher.
        /// </summary>
        public string ProxyList { get; set; } = string.Empty;

        /// <summary>
        /// Any required options should be included in the constructor.
        /// </summary>
        public DownloadOptions(string downloadFolder)
        {
            if (string.IsNullOrWhiteSpace(downloadFolder))
                throw new ArgumentException(nameof(downloadFolder));

            DownloadLocation = downloadFolder;
        }

        /// <summary>
        /// With optional options as parameters, a user can optionally call this constructor.
        /// </summary>
        /// <param name="downloadFolder"></param>
        /// <param name="highPriority"></param>
        /// <param name="allowDownloadingOverMeteredConnection"></param>
        public DownloadOptions(string downloadFolder, bool highPriority, bool allowDownloadingOverMeteredConnection) : this(downloadFolder)
        {
            HighPriority = highPriority;
            AllowDownloadingOverMeteredConnection = allowDownloadingOverMeteredConnection;
        }
    }
}
