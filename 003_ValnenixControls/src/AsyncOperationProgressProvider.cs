/*
 * A thin wrapper that forwards progress calls to the AsyncOperationInfo of the calling thread, and
 * makes each call do nothing when none is set.
 */
using System;

namespace Valnenix.Controls
{
    public class AsyncOperationProgressProvider
    {
        /// <summary>
        /// Because this is ThreadStatic, every instance on a thread shares one value and each
        /// thread starts with null, so the worker thread must set AsyncOperationInfo itself.
        /// </summary>
        [ThreadStatic]
        private static AsyncOperationInfo opInfo;

        public AsyncOperationProgressProvider()
        {
        }

        public int AddProgress(string status, int maxStatusLines, int percentageComplete, bool final, ProgressStageType progressStageType)
        {
            if (opInfo == null)
            {
                // int.MinValue marks that there is no operation, and ReportProgress ignores that
                // id.
                return int.MinValue;
            }
            return opInfo.AddProgress(status, maxStatusLines, percentageComplete, final, progressStageType);
        }

        public void ReportProgress(int id, string status, int percentageComplete, ProgressInfoDetail detail, ReportProgressMethod progressMethod)
        {
            if (opInfo == null || id == int.MinValue)
            {
                return;
            }
            opInfo.ReportProgress(id, status, percentageComplete, detail, progressMethod);
        }

        public void CheckHold()
        {
            if (opInfo == null)
            {
                return;
            }
            opInfo.CheckHold();
        }

        public AsyncOperationInfo AsyncOperationInfo
        {
            set { opInfo = value; }
            get { return opInfo; }
        }

        public bool Canceled
        {
            get 
            {
                if (opInfo == null)
                {
                    return false;
                }
                return opInfo.Canceled;
            }
        }
    }
}
