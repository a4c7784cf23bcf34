/*
 * Answers an update check from a local file instead of a server. The file's text is wrapped in an
 * HTTP response and given to the same SOAP parser that the web wrapper uses, so a file can act as
 * a canned server reply.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
    internal class MockCheckForUpdatesWrapper : ICheckForUpdatesWrapper
    {
        internal IFile File { get; set; } = new Utilities.File();

        public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
        {
            // Web URIs are rejected because the reply is read from the URI's LocalPath.
            if (!serverUri.IsFile)
            {
                throw new CheckForUpdatesException("Expected file URI. Tried to use web URI: " + serverUri.AbsoluteUri);
            }
            SoapResponseParser parser = new SoapResponseParser();
            HttpResponseMessage message = GetMockUpdateResponseMessage(serverUri);

            // A null productInfo leaves the product and current version null in the result instead
            // of throwing.
            return await parser.ParseUpdateResponseMessage(message, productInfo?.Product, productInfo?.CurrentVersion);
        }

        internal HttpResponseMessage GetMockUpdateResponseMessage(Uri serverUri)
        {
            try
            {
                return new HttpResponseMessage { Content = new StringContent(File.ReadAllText(serverUri.LocalPath)) };
            }
            catch (Exception ex) when
                (ex is FileNotFoundException ||
                 ex is ArgumentException ||
                 ex is IOException ||
                 ex is UnauthorizedAccessException)
            {
                // Only these read failures are wrapped; any other exception propagates unchanged.
                throw new CheckForUpdatesException("Unable to read from given ServerUri.", ex);
            }
        }
    }
}
