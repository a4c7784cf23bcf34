/*
 * Turns a SOAP update reply into an UpdateResponse. It takes the first NextVersion, DownloadLink,
 * InfoLink and FileHashCode elements in the TorroTro namespace, wherever they sit in the document.
 * A value that is missing or can't be parsed becomes null instead of an error; only malformed XML
 * makes the call fail.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// Contains the <see cref="ParseUpdateResponseMessage"/> method which is responsible for
    /// parsing an UpdateRequest message and interpreting the response.
    /// </summary>
    internal class SoapResponseParser
    {
        internal async Task<UpdateResponse> ParseUpdateResponseMessage(HttpResponseMessage response, string productName, Version currentVersion)
        {
            try
            {
                XDocument xDocument = XDocument.Parse(await response.Content.ReadAsStringAsync()); // This could be a long string
                XNamespace ns = "http://localhost/TorroTro";

                // nextVersion stays null when the element is absent or holds text such as "abc".
                // Links must be absolute, so a relative "/setup.exe" also gives null.
                Version.TryParse(xDocument.Descendants(ns + "NextVersion").FirstOrDefault()?.Value, out Version nextVersion);
                Uri.TryCreate(xDocument.Descendants(ns + "DownloadLink").FirstOrDefault()?.Value, UriKind.Absolute, out Uri downloadLink);
                Uri.TryCreate(xDocument.Descendants(ns + "InfoLink").FirstOrDefault()?.Value, UriKind.Absolute, out Uri releaseNotes);
                string fileHashCode = xDocument.Descendants(ns + "FileHashCode").FirstOrDefault()?.Value;
                
                return new UpdateResponse
                {
                    DownloadLink = downloadLink,
                    ReleaseNotesURL = releaseNotes,
                    FileHashCode = fileHashCode,
                    NextVersion = nextVersion,
                    CurrentVersion = currentVersion,
                    Product = productName
                };
            }
            catch (XmlException ex)
            {
                // The XmlException is wrapped so that callers get the same
                // CheckForUpdatesException type as for other update-check failures.
                throw new CheckForUpdatesException("Error occurred while processing XML.", ex);
            }
        }
    }
}
