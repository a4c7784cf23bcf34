/*
 * Contract for sending one update-check request to a server URI and getting back the parsed update
 * response.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTro.CheckForUpdates
{
    internal interface ICheckForUpdatesWrapper
    {
        Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri);
    }
}
