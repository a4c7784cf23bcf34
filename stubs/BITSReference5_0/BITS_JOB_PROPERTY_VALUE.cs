// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// The value of a job property.
    /// </summary>
    public struct BITS_JOB_PROPERTY_VALUE
    {
        /// <summary>
        /// A numeric value, such as the transfer cost flags.
        /// </summary>
        public uint Dword;
    }
}
