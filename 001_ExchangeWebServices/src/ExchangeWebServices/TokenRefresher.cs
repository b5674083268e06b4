/*
 * Keeps an ExchangeService authenticated by swapping in fresh OAuth credentials on a background
 * thread. The constructor packs all state into one TokenData. StartRunning hands that object to a
 * new thread running ResetServiceToken. Dispose cancels the thread's wait and clears the running
 * flag under the same lock the thread holds while refreshing.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using MSAL;
using System;
using System.Threading;

namespace ExchangeWebServices
{
    internal partial class TokenRefresher : IDisposable
    {
        private CancellationTokenSource m_cts;

        private Thread m_refresherThread;

        private TokenData m_tokenData;

        /// <summary>
        /// Refreshes the OAuth credentials of exchangeService through the client application
        /// registered under appKey, for the account of mailbox, before each token expires:
        /// tokenExpirationSpan is a token's lifetime.
        /// </summary>
        public TokenRefresher(ExchangeService exchangeService, TimeSpan tokenExpirationSpan, string mailbox, ulong appKey)
        {
            m_cts = new CancellationTokenSource();
            m_tokenData = new TokenData
            {
                exchangeService = exchangeService,
                cancellationToken = m_cts.Token,
                tokenExpirationSpan = tokenExpirationSpan,
                mailbox = mailbox,
                lockObj = new object(),
                appKey = appKey,
                running = true,
            };
        }

        private static void ResetServiceToken(object data)
        {
            TokenData tokenData = (TokenData)data;
            // The token is carried boxed in a ValueType field, so it is unboxed here with a cast
            // to its exact type.
            CancellationToken cancellationToken = (CancellationToken)tokenData.cancellationToken;
            // A new token is fetched when nine tenths of a token's lifetime have passed, so the
            // service never sends one that has expired.
            TimeSpan renewAfter = TimeSpan.FromTicks(tokenData.tokenExpirationSpan.Ticks / 10 * 9);
            // WaitOne returns true once the source is cancelled, which ends the loop; on timeout
            // it returns false and a refresh runs. With a 60-minute lifetime, ticks/10*9 gives a
            // 54-minute wait between rounds.
            while (!cancellationToken.WaitHandle.WaitOne(renewAfter))
            {
                lock (tokenData.lockObj)
                {
                    // Cancellation can land after WaitOne timed out but before the lock is taken,
                    // so the flag set by StopRunning is checked again inside the lock.
                    if (!tokenData.running)
                    {
                        return;
                    }
                    try
                    {
                        AuthenticationResult result = MsalTokenSource.Refresh(tokenData.appKey, tokenData.mailbox);
                        tokenData.exchangeService.Credentials = new OAuthCredentials(result.AccessToken);
                    }
                    catch (Exception ex) when (ex is MsalException || ex is ArgumentException)
                    {
                        // The service keeps its credentials; the next round tries again.
                        System.Diagnostics.Trace.WriteLine("TokenRefresher: token not renewed: " + ex.Message);
                    }
                }
            }
        }

        private void StopRunning()
        {
            // Holding the lock means a refresh already under way finishes before this returns, and
            // none starts afterward.
            lock (m_tokenData.lockObj)
            {
                m_cts.Cancel();
                m_tokenData.running = false;
            }
        }

        public void StartRunning()
        {
            m_refresherThread = new Thread(ResetServiceToken);
            m_refresherThread.Start(m_tokenData);
        }

        /// <summary>
        /// Only the disposing path stops the thread; with false nothing happens.
        /// </summary>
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

    /// <summary>
    /// State shared between the owner and the refresher thread; ResetServiceToken is static and
    /// reads everything it needs from this object.
    /// </summary>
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
