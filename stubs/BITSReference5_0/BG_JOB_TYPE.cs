// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// The kind of transfer a job makes; this stand-in makes downloads only.
    /// </summary>
    public enum BG_JOB_TYPE
    {
        BG_JOB_TYPE_DOWNLOAD = 0
    }
}
