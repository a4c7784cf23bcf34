// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// How a job picks its proxy.
    /// </summary>
    public enum BG_JOB_PROXY_USAGE
    {
        BG_JOB_PROXY_USAGE_OVERRIDE = 2,
        BG_JOB_PROXY_USAGE_AUTODETECT = 3
    }
}
