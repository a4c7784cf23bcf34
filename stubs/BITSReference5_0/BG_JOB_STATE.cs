// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// The states a job goes through, from queued to acknowledged or cancelled.
    /// </summary>
    public enum BG_JOB_STATE
    {
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8
    }
}
