// Stand-in for Windows BITS 5.0 and its interop assembly BITSReference5_0, which Linux and Mono lack (see README).
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace BITSReference5_0
{
    /// <summary>
    /// A download job. <see cref="Resume"/> runs the transfer on a background thread, in chunks, into a
    /// temporary file beside the local file; <see cref="Complete"/> moves it to the local file.
    /// </summary>
    internal class BackgroundCopyJob : IBackgroundCopyJob5
    {
        private const uint NotifyJobError = 0x2;
        private const uint NotifyJobModification = 0x8;
        private const int InvalidStateError = unchecked((int)0x80200002);
        private const int HttpError = unchecked((int)0x80190000);
        private const ulong SizeUnknown = ulong.MaxValue;
        private const int ChunkSize = 16384;

        private readonly object _lock = new object();
        private readonly string _displayName;
        private string _description = string.Empty;
        private string _remoteUrl;
        private string _localName;
        private string _proxy;
        private uint _notifyFlags;
        private IBackgroundCopyCallback _callback;
        private BG_JOB_STATE _state = BG_JOB_STATE.BG_JOB_STATE_SUSPENDED;
        private ulong _bytesTotal = SizeUnknown;
        private ulong _bytesTransferred;
        private BackgroundCopyError _error;
        private Thread _transfer;

        internal BackgroundCopyJob(string displayName)
        {
            _displayName = displayName;
        }

        internal Guid Id { get; } = Guid.NewGuid();

        private string TemporaryName => Path.Combine(Path.GetDirectoryName(_localName), "BIT" + Id.ToString("N") + ".tmp");

        public void AddFile(string RemoteUrl, string LocalName)
        {
            lock (_lock)
            {
                _remoteUrl = RemoteUrl;
                _localName = LocalName;
            }
        }

        public void Resume()
        {
            lock (_lock)
            {
                ThrowIfFinished();
                if (_state != BG_JOB_STATE.BG_JOB_STATE_SUSPENDED)
                {
                    return;
                }

                _state = _bytesTransferred == 0 ? BG_JOB_STATE.BG_JOB_STATE_CONNECTING : BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING;
                Monitor.PulseAll(_lock);
                if (_transfer == null)
                {
                    _transfer = new Thread(Transfer) { IsBackground = true };
                    _transfer.Start();
                }
            }

            Notify(false);
        }

        public void Suspend()
        {
            lock (_lock)
            {
                ThrowIfFinished();
                if (_state != BG_JOB_STATE.BG_JOB_STATE_CONNECTING && _state != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING)
                {
                    return;
                }

                _state = BG_JOB_STATE.BG_JOB_STATE_SUSPENDED;
            }

            Notify(false);
        }

        public void Cancel()
        {
            lock (_lock)
            {
                ThrowIfFinished();
                _state = BG_JOB_STATE.BG_JOB_STATE_CANCELLED;
                Monitor.PulseAll(_lock);
                if (_localName != null && File.Exists(TemporaryName))
                {
                    File.Delete(TemporaryName);
                }
            }

            BackgroundCopyManager5_0Class.Remove(this);
            Notify(false);
        }

        public void Complete()
        {
            lock (_lock)
            {
                if (_state != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
                {
                    throw new COMException("The job is not transferred.", InvalidStateError);
                }

                if (File.Exists(_localName))
                {
                    File.Delete(_localName);
                }

                File.Move(TemporaryName, _localName);
                // This sets the file mode to 755 through libc, which BITS, a Windows service,
                // never does.
                chmod(_localName, Convert.ToUInt32("755", 8));
                _state = BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED;
            }

            BackgroundCopyManager5_0Class.Remove(this);
            Notify(false);
        }

        public void GetProgress(out _BG_JOB_PROGRESS pVal)
        {
            lock (_lock)
            {
                pVal = new _BG_JOB_PROGRESS { BytesTotal = _bytesTotal, BytesTransferred = _bytesTransferred };
            }
        }

        public void GetState(out BG_JOB_STATE pVal)
        {
            lock (_lock)
            {
                pVal = _state;
            }
        }

        public void GetError(out IBackgroundCopyError ppError)
        {
            lock (_lock)
            {
                ppError = _error;
            }
        }

        public void GetDisplayName(out string pVal)
        {
            pVal = _displayName;
        }

        public void SetDescription(string Val)
        {
            _description = Val;
        }

        public void GetDescription(out string pVal)
        {
            pVal = _description;
        }

        /// <summary>
        /// This stub ignores the priority, unlike BITS, which schedules jobs of higher priority
        /// first.
        /// </summary>
        public void SetPriority(BG_JOB_PRIORITY Val)
        {
        }

        public void SetNotifyFlags(uint Val)
        {
            lock (_lock)
            {
                _notifyFlags = Val;
            }
        }

        public void SetNotifyInterface(object Val)
        {
            lock (_lock)
            {
                _callback = Val as IBackgroundCopyCallback;
            }
        }

        /// <summary>
        /// This stub ignores the timeout. BITS moves a job to the error state when it makes no
        /// progress within this time after a transient error.
        /// </summary>
        public void SetNoProgressTimeout(uint Seconds)
        {
        }

        /// <summary>
        /// Only the first entry of an override proxy list is used, and the bypass list is ignored.
        /// BITS honors both.
        /// </summary>
        public void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, string ProxyList, string ProxyBypassList)
        {
            _proxy = ProxyUsage == BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_OVERRIDE ? ProxyList?.Split(';')[0] : null;
        }

        /// <summary>
        /// This stub ignores the property, so cost flags never hold a job back on a metered network
        /// as they would in BITS.
        /// </summary>
        public void SetProperty(BITS_JOB_PROPERTY_ID PropertyId, BITS_JOB_PROPERTY_VALUE PropertyValue)
        {
        }

        private void Transfer()
        {
            var buffer = new byte[ChunkSize];
            Stream source = null;
            bool isFile = new Uri(_remoteUrl).IsFile;
            BG_ERROR_CONTEXT context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE;

            try
            {
                File.Create(TemporaryName).Dispose();
                while (true)
                {
                    context = isFile ? BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE : BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT;
                    source = source ?? OpenSource();
                    int read = source.Read(buffer, 0, buffer.Length);
                    context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE;
                    bool changed;

                    lock (_lock)
                    {
                        // A suspended job keeps what it read and goes on from there once resumed.
                        while (_state == BG_JOB_STATE.BG_JOB_STATE_SUSPENDED)
                        {
                            Monitor.Wait(_lock);
                        }

                        if (_state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
                        {
                            return;
                        }

                        BG_JOB_STATE before = _state;
                        if (read == 0)
                        {
                            _bytesTotal = _bytesTransferred;
                            _state = BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED;
                        }
                        else
                        {
                            using (var file = new FileStream(TemporaryName, FileMode.Append, FileAccess.Write))
                            {
                                file.Write(buffer, 0, read);
                            }

                            _bytesTransferred += (ulong)read;
                            _state = BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING;
                        }

                        changed = before != _state;
                    }

                    if (changed)
                    {
                        Notify(false);
                    }

                    if (read == 0)
                    {
                        return;
                    }
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                Fail(BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE, HttpError | (int)response.StatusCode, ex.Message);
            }
            catch (Exception ex)
            {
                // Any failure puts the job straight into the error state. BITS would move many
                // network failures to the transient error state and retry them.
                Fail(context, ex.HResult, ex.Message);
            }
            finally
            {
                source?.Dispose();
            }
        }

        private Stream OpenSource()
        {
            var uri = new Uri(_remoteUrl);
            if (uri.IsFile)
            {
                var file = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                SetTotal(file.CanSeek ? file.Length : -1);
                return file;
            }

            var request = (HttpWebRequest)WebRequest.Create(uri);
            if (!string.IsNullOrEmpty(_proxy))
            {
                request.Proxy = new WebProxy(_proxy);
            }

            var response = (HttpWebResponse)request.GetResponse();
            SetTotal(response.ContentLength);
            return response.GetResponseStream();
        }

        private void SetTotal(long length)
        {
            lock (_lock)
            {
                _bytesTotal = length < 0 ? SizeUnknown : (ulong)length;
            }
        }

        private void Fail(BG_ERROR_CONTEXT context, int code, string message)
        {
            lock (_lock)
            {
                if (_state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
                {
                    return;
                }

                _error = new BackgroundCopyError(context, code, message);
                _state = BG_JOB_STATE.BG_JOB_STATE_ERROR;
            }

            Notify(true);
        }

        /// <summary>
        /// Only the modification and error flags are honored. Unlike BITS, this stub never calls
        /// JobTransferred, so a callback learns of completion only through JobModification.
        /// </summary>
        private void Notify(bool error)
        {
            IBackgroundCopyCallback callback;
            uint flags;
            lock (_lock)
            {
                callback = _callback;
                flags = _notifyFlags;
            }

            try
            {
                if (callback != null && (flags & NotifyJobModification) != 0)
                {
                    callback.JobModification(this, 0);
                }

                if (callback != null && error && (flags & NotifyJobError) != 0)
                {
                    callback.JobError(this, _error);
                }
            }
            catch (Exception)
            {
                // As with BITS, a callback that fails leaves the job as it is.
            }
        }

        private void ThrowIfFinished()
        {
            if (_state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED || _state == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED)
            {
                throw new COMException("The job is cancelled or completed.", InvalidStateError);
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string path, uint mode);
    }
}
