// Stand-in for the update web service (see README): answers the SOAP CheckForUpdates request from a catalog folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace TorroTro.UpdateServer
{
    /// <summary>
    /// Serves <c>UpdateServer &lt;prefix&gt; &lt;catalog folder&gt;</c> with HttpListener until stopped. The folder holds
    /// catalog.xml, whose release elements name a product, a version, an installer file of the folder and a release-notes link.
    /// </summary>
    internal static class Program
    {
        private static readonly XNamespace _soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace _ns = "http://localhost/TorroTro";

        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: UpdateServer <prefix> <catalog folder>");
                return 2;
            }

            string folder = Path.GetFullPath(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Listening on " + args[0]);

            while (true)
            {
                Answer(listener.GetContext(), folder);
            }
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            XElement body;
            try
            {
                XElement check;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    check = XDocument.Parse(reader.ReadToEnd()).Descendants(_ns + "CheckForUpdates").Single();
                }

                body = CheckForUpdates(folder, (string)check.Element(_ns + "product"), Version.Parse((string)check.Element(_ns + "currentVersion")));
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                body = new XElement(_soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message));
            }

            byte[] bytes = Encoding.UTF8.GetBytes(new XElement(_soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", _soap), new XElement(_soap + "Body", body)).ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static XElement CheckForUpdates(string folder, string product, Version currentVersion)
        {
            XElement newest = XDocument.Load(Path.Combine(folder, "catalog.xml")).Root.Elements("release")
                .Where(release => (string)release.Attribute("product") == product && Version.Parse((string)release.Attribute("version")) > currentVersion)
                .OrderByDescending(release => Version.Parse((string)release.Attribute("version")))
                .FirstOrDefault();

            var result = new XElement(_ns + "CheckForUpdatesResult");
            if (newest != null)
            {
                string installer = Path.Combine(folder, (string)newest.Attribute("installer"));
                using (var sha1 = SHA1.Create())
                {
                    result.Add(
                        new XElement(_ns + "NextVersion", (string)newest.Attribute("version")),
                        new XElement(_ns + "DownloadLink", new Uri(installer).AbsoluteUri),
                        new XElement(_ns + "InfoLink", (string)newest.Attribute("notes")),
                        new XElement(_ns + "FileHashCode", BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(installer))).Replace("-", "")));
                }
            }

            return new XElement(_ns + "CheckForUpdatesResponse", result);
        }
    }
}
