/*
 * Picks the update-check transport from the server URI: file URIs get the mock wrapper and all
 * other URIs get the SOAP wrapper.
 */
using System;

namespace TorroTro.CheckForUpdates
{
    internal class CheckForUpdatesWrapperFactory : ICheckForUpdatesWrapperFactory
    {
        public ICheckForUpdatesWrapper Create(Uri serverUri)
        {
            if (serverUri.IsFile)
            {
                return new MockCheckForUpdatesWrapper();
            }

            return new SoapCheckForUpdatesWrapper();
        }
    }
}
