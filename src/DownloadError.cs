using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    /// DownloadErrorCodes reference.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class DownloadError
    {
        /// <summary>
        /// Download Error Codes.
        /// </summary>
        public DownloadErrorCodes DownloadErrorCode { get; }

        /// <summary>
        /// The api error code.
        /// </summary>
        public int ApiErrorCode { get; set; }

        /// <summary>
        /// The non-localized error message.
        /// </summary>
        public string NonLocalizedErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Creates a new instance of the <see cref="DownloadError"/> class.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="apiCode"></param>
        /// <param name="msg"></param>
        public DownloadError(DownloadErrorCodes errorCode, int apiCode, string msg) {
            DownloadErrorCode = errorCode;
            ApiErrorCode = apiCode;
            NonLocalizedErrorMessage = msg;
        }

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return "Download Error Info:\n" +
                $"  Download Error Code: {DownloadErrorCode} - {IntToHexString((int)DownloadErrorCode)}\n" + 
                "  Api Error Code: " + IntToHexString(ApiErrorCode) + "\n" + 
                "  Non-localized Error Message: " + NonLocalizedErrorMessage + "\n";
        }

        [ExcludeFromCodeCoverage]
        private string IntToHexString(int value)
        {
            return "0x" + value.ToString("X");
        }
    }
}
