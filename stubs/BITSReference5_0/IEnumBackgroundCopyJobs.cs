// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// Walks the jobs of the manager.
    /// </summary>
    public interface IEnumBackgroundCopyJobs
    {
        void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched);
    }
}
