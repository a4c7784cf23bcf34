// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// The error that stopped a job.
    /// </summary>
    public interface IBackgroundCopyError
    {
        void GetError(out BG_ERROR_CONTEXT pContext, out int pCode);
        void GetErrorDescription(uint LanguageId, out string pErrorDescription);
    }
}
