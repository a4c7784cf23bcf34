// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// Receives a job's notifications, and of each file transferred.
    /// </summary>
    public interface IBackgroundCopyCallback2 : IBackgroundCopyCallback
    {
        void FileTransferred(IBackgroundCopyJob pJob, IBackgroundCopyFile pFile);
    }
}
