// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
using System;

namespace BITSReference5_0
{
    /// <summary>
    /// Creates download jobs and lists them.
    /// </summary>
    public interface BackgroundCopyManager5_0
    {
        void CreateJob(string DisplayName, BG_JOB_TYPE Type, out Guid pJobId, out IBackgroundCopyJob ppJob);
        void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppEnum);
    }
}
