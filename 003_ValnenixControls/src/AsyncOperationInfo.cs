/*
 * Tracks the progress of one asynchronous operation and lets a worker thread pause, resume and
 * cancel against it. The worker registers progress entries with AddProgress, updates them by id
 * with ReportProgress, and calls CheckHold at safe points. Events are raised on the
 * AsyncOperation's synchronization context, so UI handlers run on that thread. The hold event
 * starts unsignaled, so CheckHold blocks until Set, Release or Cancel is called, and Hold makes
 * later CheckHold calls block again. Dispose marks the AsyncOperation completed, once.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Valnenix.Controls
{
    /// <summary>
    /// Keeps track of async operation progress 
    /// </summary>
    public class AsyncOperationInfo : IAsyncOperationProvider, IAsyncOperation, ICancelable, IDisposable
    {
        #region Private Variables
        private AsyncOperation asyncOp;      
        /// <summary>
        /// Progress entries by id. Every read and write of this dictionary is done under a lock on
        /// it, because worker threads and the UI thread both reach it.
        /// </summary>
        private Dictionary<int, ProgressInfo> progressInfo = new Dictionary<int, ProgressInfo>();
        /// <summary>
        /// The gate checked by CheckHold: when signaled it lets the worker run, and when unsignaled
        /// it holds the worker. It is created unsignaled.
        /// </summary>
        private ManualResetEvent hold = new ManualResetEvent(false);
        private string title;
        private bool canCancel = true;
        /// <summary>
        /// The last id handed out. It is incremented atomically, so the first id is 1 and
        /// concurrent AddProgress calls get distinct ids.
        /// </summary>
        private int curId;
        private bool canceled;
        private object userState;
        private Dictionary<string, string> progressLabelMappings;
        #endregion

        #region Constructors
        public AsyncOperationInfo(string title, bool cancelable, AsyncOperation asyncOp, object userState)
        {
            if (title == null)
            {
                throw new ArgumentNullException("title");
            }
            if (asyncOp == null)
            {
                throw new ArgumentNullException("asyncOp");
            }
            this.asyncOp = asyncOp;
            this.userState = userState;
            this.canCancel = cancelable;
            this.title = title;
        }
        #endregion

        #region Events
        public event EventHandler<ProgressAddedEventArgs> ProgressAdded;
        public event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;
        public event NoArgsEventHandler Completed;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current list of ProgressInfo objects
        /// </summary>
        public ReadOnlyCollection<ProgressInfo> ProgressInfo
        {
            // Copies the values under the lock and returns the copy, so callers can enumerate it
            // while other threads add entries.
            get 
            {
                List<ProgressInfo> snapshot = new List<ProgressInfo>();
                lock (progressInfo)
                {
                    snapshot.AddRange(progressInfo.Values);
                }
                return snapshot.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets the title of the asynchrnous operation
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Gets the user state passed in while creating the asynchronous operation.
        /// </summary>
        public object UserState
        {
            get { return userState; }
        }
        #endregion

        #region Public Methods
        public void Set()
        {
            hold.Set();
        }

        public Dictionary<string, string> ProgressLabelMappings
        {
            // Applies only to AddProgress and ReportProgress calls made after it is set.
            set { progressLabelMappings = value; }
        }
        #endregion

        #region IAsyncOperation Members

        /// <summary>
        /// Rejects a starting percentage outside 0 to 100 with ArgumentOutOfRangeException.
        /// Otherwise it stores a new entry and returns its id for later ReportProgress calls.
        /// </summary>
        public int AddProgress(string defaultStatus, int maxStatusLines, int initialPercentageComplete, bool final, ProgressStageType progressStageType)
        {
            if (initialPercentageComplete < 0 || initialPercentageComplete > 100)
            {
                throw new ArgumentOutOfRangeException("Invalid initialPercentageComplete.  Must be between 0 and 100.");
            }

            int id = Interlocked.Increment(ref curId);

            ProgressInfo info = new ProgressInfo(id, GetProgressLabel(defaultStatus), maxStatusLines, initialPercentageComplete, progressStageType);
            lock (progressInfo)
            {
                progressInfo.Add(id, info);
            }

            if (ProgressAdded != null && asyncOp != null)
            {
                // Send waits for the handler to finish on the context thread, so the UI knows the
                // entry before AddProgress returns. The final flag is passed only to the event and
                // is not stored.
                asyncOp.SynchronizationContext.Send(delegate { ProgressAdded(this, new ProgressAddedEventArgs(info, final)); }, null);
            }
            return id;
        }

        public void ReportProgress(int id, string status, int percentageComplete, ProgressInfoDetail detail, ReportProgressMethod progressMethod)
        {
            if (percentageComplete < 0 || percentageComplete > 100)
            {
                throw new ArgumentOutOfRangeException("Invalid initialPercentageComplete.  Must be between 0 and 100.");
            }

            ProgressInfo info;
            lock (progressInfo)
            {
                // An id never returned by AddProgress throws ArgumentException.
                if (!progressInfo.ContainsKey(id))
                {
                    throw new ArgumentException("id not found");
                }
                info = progressInfo[id];
            }
            // The entry is changed outside the lock, after the status text is mapped through
            // GetProgressLabel.
            info.Status = GetProgressLabel(status);
            info.PercentageComplete = percentageComplete;
            info.Detail = detail;
            // The event arguments copy the values now, so a handler run later through Post still
            // sees this report's values and not later ones.
            ProgressUpdatedEventArgs args = new ProgressUpdatedEventArgs(info.Id, info.Status, info.PercentageComplete, info.Detail);
            if (ProgressUpdated != null)
            {
                // Post returns at once; any other method value waits for the handler through Send.
                if (progressMethod == ReportProgressMethod.Post)
                {
                    asyncOp.Post(delegate { ProgressUpdated(this, args); }, null);
                }
                else
                {
                    asyncOp.SynchronizationContext.Send(delegate { ProgressUpdated(this, args); }, null);
                }
            }
        }

        public void ProgressComplete()
        {
            if (Completed != null)
            {
                asyncOp.SynchronizationContext.Send(delegate { Completed(); }, null);
            }
        }

        public void CheckHold()
        {
            // Returns at once if the gate is open. If it stays closed for 10 ms, it blocks until
            // the gate is opened.
            if (!hold.WaitOne(10, false))
            {
                hold.WaitOne();
            }
        }

        #endregion

        #region ICancelable Members

        public bool Cancelable
        {
            get { return canCancel; }
        }

        public bool Canceled
        {
            get { return canceled; }
        }

        public void Cancel()
        {
            // Set before waking a held worker, so that it goes on and sees the cancel request.
            this.canceled = true;
            hold.Set();
        }

        /// <summary>
        /// Closes the gate so the worker stops at its next CheckHold until Release or Cancel opens
        /// it.
        /// </summary>
        public void Hold()
        {
            hold.Reset();
        }

        public void Release()
        {
            hold.Set();
        }

        #endregion

        #region SynchronizationContext Methods

        public void Post(SendOrPostCallback d, object arg)
        {
            asyncOp.Post(d, arg);
        }

        public void Send(SendOrPostCallback d, object arg)
        {
            asyncOp.SynchronizationContext.Send(d, arg);
        }

        #endregion
        #region IDisposable Members

        bool disposed = false;
        /// <summary>
        /// The disposed flag makes repeat calls do nothing. OperationCompleted is called only when
        /// disposing is true.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                if (asyncOp != null)
                {
                    asyncOp.OperationCompleted();
                }
            }
            this.disposed = true;
        }

        /// <summary>
        /// Returns the mapped text when the mappings hold the status as a key; otherwise, or when
        /// either is null, returns the status unchanged. With "Copy" mapped to "Copying files",
        /// "Copy" becomes "Copying files" and "Move" stays "Move".
        /// </summary>
        private string GetProgressLabel(string status)
        {
            if (progressLabelMappings == null || status == null)
            {
                return status;
            }
            if (progressLabelMappings.ContainsKey(status))
            {
                return progressLabelMappings[status];
            }
            else { return status; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
