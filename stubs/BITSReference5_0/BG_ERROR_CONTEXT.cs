// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// Where a job's error came from.
    /// </summary>
    public enum BG_ERROR_CONTEXT
    {
        BG_ERROR_CONTEXT_NONE = 0,
        BG_ERROR_CONTEXT_UNKNOWN = 1,
        BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
        BG_ERROR_CONTEXT_LOCAL_FILE = 4,
        BG_ERROR_CONTEXT_REMOTE_FILE = 5,
        BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6
    }
}
