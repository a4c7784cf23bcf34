// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// How far a job's transfer has come; <see cref="BytesTotal"/> is <see cref="ulong.MaxValue"/> while the size is unknown.
    /// </summary>
    public struct _BG_JOB_PROGRESS
    {
        /// <summary>
        /// The size of the transfer in bytes.
        /// </summary>
        public ulong BytesTotal;

        /// <summary>
        /// The bytes transferred so far.
        /// </summary>
        public ulong BytesTransferred;
    }
}
