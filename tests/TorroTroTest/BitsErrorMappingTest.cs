/*
 * Checks how BitsManager.GetBitsErrorCode turns a BITS error into a DownloadError. Each case
 * passes an error context and code through a fake IBackgroundCopyError and expects a
 * DownloadErrorCodes value, with the code and description passed through unchanged. The
 * queue-manager context maps to a server connection error, except for the one code the test names
 * for metered connections.
 */
using BITSReference5_0;
using TorroTro;
using TorroTro.DownloadUpdates.BITS;
using Xunit;

namespace TorroTroTest
{
    public class BitsErrorMappingTest
    {
        private const int MeteredConnectionCode = -2145386407;

        /// <summary>
        /// The context and code come from each case. The description is fixed and ignores the
        /// language id, so the message check does not depend on locale.
        /// </summary>
        private sealed class Error : IBackgroundCopyError
        {
            internal BG_ERROR_CONTEXT Context;
            internal int Code;

            public void GetError(out BG_ERROR_CONTEXT pContext, out int pCode)
            {
                pContext = Context;
                pCode = Code;
            }

            public void GetErrorDescription(uint LanguageId, out string pErrorDescription)
            {
                pErrorDescription = "described";
            }
        }

        [Theory]
        [InlineData(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_UNKNOWN, 7, DownloadErrorCodes.UnknownError)]
        [InlineData(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE, 7, DownloadErrorCodes.DownloadLocalFileError)]
        [InlineData(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE, 7, DownloadErrorCodes.DownloadRemoteFileError)]
        [InlineData(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT, 7, DownloadErrorCodes.DownloadServerConnectionError)]
        [InlineData(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER, 7, DownloadErrorCodes.DownloadServerConnectionError)]
        [InlineData(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER, MeteredConnectionCode, DownloadErrorCodes.MeteredConnectionError)]
        [InlineData(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_NONE, 7, DownloadErrorCodes.DownloadApiError)]
        public void ErrorContextMapsToDownloadErrorCode(BG_ERROR_CONTEXT context, int code, DownloadErrorCodes expected)
        {
            // Null is passed for the job, so the mapping must work from the error alone.
            DownloadError error = new BitsManager().GetBitsErrorCode(null, new Error { Context = context, Code = code });

            Assert.Equal(expected, error.DownloadErrorCode);
            Assert.Equal(code, error.ApiErrorCode);
            Assert.Equal("described", error.NonLocalizedErrorMessage);
        }
    }
}
