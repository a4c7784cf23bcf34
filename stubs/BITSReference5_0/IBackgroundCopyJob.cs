// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
namespace BITSReference5_0
{
    /// <summary>
    /// A download job.
    /// </summary>
    public interface IBackgroundCopyJob
    {
        void AddFile(string RemoteUrl, string LocalName);
        void Suspend();
        void Resume();
        void Cancel();
        void Complete();
        void GetProgress(out _BG_JOB_PROGRESS pVal);
        void GetState(out BG_JOB_STATE pVal);
        void GetError(out IBackgroundCopyError ppError);
        void GetDisplayName(out string pVal);
        void SetDescription(string Val);
        void GetDescription(out string pVal);
        void SetPriority(BG_JOB_PRIORITY Val);
        void SetNotifyFlags(uint Val);
        void SetNotifyInterface(object Val);
        void SetNoProgressTimeout(uint Seconds);
        void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, string ProxyList, string ProxyBypassList);
    }
}
