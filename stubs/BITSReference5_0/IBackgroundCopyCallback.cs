// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// Receives a job's notifications.
    /// </summary>
    public interface IBackgroundCopyCallback
    {
        void JobTransferred(IBackgroundCopyJob pJob);
        void JobError(IBackgroundCopyJob pJob, IBackgroundCopyError pError);
        void JobModification(IBackgroundCopyJob pJob, uint dwReserved);
    }
}
