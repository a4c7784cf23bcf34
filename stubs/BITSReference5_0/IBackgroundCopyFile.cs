// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// A file of a job, handed to <see cref="IBackgroundCopyCallback2.FileTransferred"/>.
    /// </summary>
    public interface IBackgroundCopyFile
    {
    }
}
