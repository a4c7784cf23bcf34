// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
using System;
using System.Collections.Generic;

namespace BITSReference5_0
{
    /// <summary>
    /// The manager of download jobs. Every manager of the process shares one list of jobs,
    /// as every program of a Windows machine shares the BITS service.
    /// </summary>
    public class BackgroundCopyManager5_0Class : BackgroundCopyManager5_0
    {
        private static readonly List<BackgroundCopyJob> _jobs = new List<BackgroundCopyJob>();

        /// <summary>
        /// Creates a suspended job with a new id and the given display name.
        /// </summary>
        public void CreateJob(string DisplayName, BG_JOB_TYPE Type, out Guid pJobId, out IBackgroundCopyJob ppJob)
        {
            var job = new BackgroundCopyJob(DisplayName);
            lock (_jobs)
            {
                _jobs.Add(job);
            }

            pJobId = job.Id;
            ppJob = job;
        }

        /// <summary>
        /// Lists the jobs that are neither completed nor cancelled.
        /// </summary>
        public void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppEnum)
        {
            lock (_jobs)
            {
                ppEnum = new BackgroundCopyJobEnumerator(_jobs.ToArray());
            }
        }

        internal static void Remove(BackgroundCopyJob job)
        {
            lock (_jobs)
            {
                _jobs.Remove(job);
            }
        }
    }
}
