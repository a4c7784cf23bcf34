// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// A job's priority; this stand-in only records it.
    /// </summary>
    public enum BG_JOB_PRIORITY
    {
        BG_JOB_PRIORITY_FOREGROUND = 0,
        BG_JOB_PRIORITY_LOW = 3
    }
}
