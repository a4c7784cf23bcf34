// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// Walks a copy of the manager's list of jobs.
    /// </summary>
    internal class BackgroundCopyJobEnumerator : IEnumBackgroundCopyJobs
    {
        private readonly IBackgroundCopyJob[] _jobs;
        private int _next;

        internal BackgroundCopyJobEnumerator(IBackgroundCopyJob[] jobs)
        {
            _jobs = jobs;
        }

        public void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched)
        {
            rgelt = _next < _jobs.Length ? _jobs[_next++] : null;
            pceltFetched = rgelt == null ? 0u : 1u;
        }
    }
}
