/*
 * Bundles download options with an update response and rejects construction unless
 * IsResponseDownloadable passes. DownloadName and DownloadFileName stay null until the caller
 * assigns them, as Updater.StartDownloadAsync does before handing the settings to the download
 * wrapper.
 */
using System;
using System.IO;

namespace TorroTro.DownloadUpdates
{
    internal sealed class DownloadSettings
    {
        public DownloadSettings(DownloadOptions options, UpdateResponse response)
        {
            if (!IsResponseDownloadable(response))
                throw new ArgumentException("Missing or invalid fields.", "response");

            Options = options;
            Response = response;
        }

        public DownloadOptions Options { get; set; }
        public UpdateResponse Response { get; set; }
        public string DownloadName { get; set; }
        public string DownloadFileName { get; set; }

        public bool IsResponseDownloadable(UpdateResponse response)
        {
            if(response == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(response.FileHashCode))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(response.Product))
            {
                return false;
            }
            if (response.DownloadLink == null)
            {
                return false;
            }
            // A default Version is 0.0, so a response with no real version number is rejected.
            if(response.NextVersion == null || response.NextVersion == new Version())
            {
                return false;
            }
            
            // Only https and file links pass; for example, an http link returns false.
            if (response.DownloadLink.Scheme != Uri.UriSchemeHttps && response.DownloadLink.Scheme != Uri.UriSchemeFile) 
            {
                return false;
            }
            // For file links, LocalPath must name a file that exists at the time of the check.
            if (response.DownloadLink.Scheme == Uri.UriSchemeFile && !File.Exists(response.DownloadLink.LocalPath))
            {
                return false;
            }

            return true;
        }
    }
}
