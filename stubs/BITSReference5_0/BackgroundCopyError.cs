// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// The error that stopped a job: where it came from, its HRESULT and its message.
    /// </summary>
    internal class BackgroundCopyError : IBackgroundCopyError
    {
        private readonly BG_ERROR_CONTEXT _context;
        private readonly int _code;
        private readonly string _description;

        internal BackgroundCopyError(BG_ERROR_CONTEXT context, int code, string description)
        {
            _context = context;
            _code = code;
            _description = description;
        }

        public void GetError(out BG_ERROR_CONTEXT pContext, out int pCode)
        {
            pContext = _context;
            pCode = _code;
        }

        public void GetErrorDescription(uint LanguageId, out string pErrorDescription)
        {
            pErrorDescription = _description;
        }
    }
}
