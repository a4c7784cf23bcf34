// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// The job properties that <see cref="IBackgroundCopyJob5.SetProperty"/> sets.
    /// </summary>
    public enum BITS_JOB_PROPERTY_ID
    {
        BITS_JOB_PROPERTY_ID_COST_FLAGS = 1
    }
}
