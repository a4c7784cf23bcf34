// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// A download job whose properties, such as its transfer cost flags, can be set.
    /// </summary>
    public interface IBackgroundCopyJob5 : IBackgroundCopyJob
    {
        void SetProperty(BITS_JOB_PROPERTY_ID PropertyId, BITS_JOB_PROPERTY_VALUE PropertyValue);
    }
}
