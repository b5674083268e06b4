using Microsoft.Exchange.WebServices.Data;
using System;
using System.Threading;

namespace ExchangeWebServices
{
    internal partial class TokenRefresher : IDisposable
    {
        private CancellationTokenSource m_cts;

        private Thread m_refresherThread;

        private TokenData m_tokenData;

        private void StopRunning()
        {
            // Cancellation and the running flag change under lockObj, so code that holds the same
            // lock sees both updated together or neither.
            lock (m_tokenData.lockObj)
            {
                m_cts.Cancel();
                m_tokenData.running = false;
            }
        }

        public void StartRunning()
        {
            // Each call starts a new thread with m_tokenData as its argument, and the thread field
            // keeps only the latest one.
            m_refresherThread = new Thread(ResetServiceToken);
            m_refresherThread.Start(m_tokenData);
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                StopRunning();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class TokenData
    {
        public ExchangeService exchangeService;
        public ValueType cancellationToken;
        public TimeSpan tokenExpirationSpan;
        public string mailbox;
        public object lockObj;
        public ulong appKey;
        public bool running;
    }
}
