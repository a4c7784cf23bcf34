/*
 * Performs a live update check. It builds a SOAP CheckForUpdates envelope from the product info,
 * the UI culture, the OS version and the highest installed .NET version, posts it over HTTP, and
 * parses the reply with SoapResponseParser. SendCheckForUpdatesRequestAsync calls
 * GetHttpRequestUpdateResponseMessage, which calls BuildSoapEnvelope, which calls
 * GetHighestDotNetVersion. The HttpClient and the registry reader are settable properties, so
 * other implementations can be put in their place.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
    internal class SoapCheckForUpdatesWrapper : ICheckForUpdatesWrapper
    {
        internal HttpClient HttpClient { get; set; } = new HttpClient();

        internal IDotNetRegistryReader DotNetRegistryReader { get; set; } = new DotNetRegistryReader();

        public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
        {
            // CheckForUpdatesWrapperFactory routes file URIs to the mock wrapper, so this wrapper
            // accepts only web URIs.
            if (serverUri.IsFile)
            {
                throw new CheckForUpdatesException("Expected web URI. Tried to use file URI: " + serverUri.AbsoluteUri);
            }

            // The using block disposes the response once the parser has read its content.
            using (HttpResponseMessage response = await GetHttpRequestUpdateResponseMessage(productInfo, cancellationToken, serverUri))
            {
                SoapResponseParser parser = new SoapResponseParser();
                return await parser.ParseUpdateResponseMessage(response, productInfo?.Product, productInfo?.CurrentVersion);
            }
        }

        internal XElement BuildSoapEnvelope(ProductInfo productInfo)
        {
            CultureInfo currentCulture = CultureInfo.CurrentUICulture;
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace ns = "http://localhost/TorroTro";

            return (new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XAttribute(XNamespace.Xmlns + "soap", "http://schemas.xmlsoap.org/soap/envelope/"),
                new XElement(soap + "Body",
                    new XElement(ns + "CheckForUpdates",
                        new XElement(ns + "product", productInfo.Product),
                        new XElement(ns + "currentVersion", $"{productInfo.CurrentVersion.Major}.{productInfo.CurrentVersion.Minor}.{productInfo.CurrentVersion.Build}"),
                        new XElement(ns + "language", currentCulture.ThreeLetterWindowsLanguageName),
                        new XElement(ns + "keyType"),
                        new XElement(ns + "key"),
                        new XElement(ns + "os", Environment.OSVersion.Version),
                        new XElement(ns + "dotNet", GetHighestDotNetVersion()),
                        new XElement(ns + "processor"),
                        new XElement(ns + "bitness", "64"),
                        new XElement(ns + "KeyVersion", "0")
                    )
                )
            ));
        }

        internal Version GetHighestDotNetVersion()
        {
            var dotNetVersions = DotNetRegistryReader.GetInstalledDotNetVersions();

            // Throws instead of sending an empty dotNet element when the registry reader finds no
            // installation. Otherwise Max compares by Version, so from 4.7.1 and 4.8 it returns
            // 4.8.
            if (!dotNetVersions.Any())
            {
                throw new CheckForUpdatesException("Could not find any dotnet installation.");
            }
            return dotNetVersions.Max();
        }

        internal async Task<HttpResponseMessage> GetHttpRequestUpdateResponseMessage(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
        {
            StringContent postContent = new StringContent(BuildSoapEnvelope(productInfo).ToString(), Encoding.UTF8, "text/xml");
            // SOAPAction is added to the content headers, next to the text/xml content type.
            postContent.Headers.Add("SOAPAction", "http://localhost/TorroTro/CheckForUpdates");

            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = serverUri,
                Content = postContent
            };
            request.Headers.Add("User-Agent", $"{productInfo.Product}/{productInfo.CurrentVersion} (Windows NT 10.0; Win64; x64)");

            HttpResponseMessage response = await HttpClient.SendAsync(request, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // The caller never receives a failed response, so it is disposed here; its status
                // code still goes into the exception message.
                response.Dispose();
                throw new CheckForUpdatesException($"HTTP request failed with status code: {response.StatusCode}");
            }

            // On success the caller owns the returned response and must dispose it.
            return response;
        }
    }
}
