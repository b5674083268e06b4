/*
 * Exercises AsyncOperationInfo and AsyncOperationProgressProvider: adding and reporting progress
 * items, the ProgressUpdated event, label mappings, and blocking in CheckHold. Every test uses the
 * operation from the field initializer; xUnit creates a new class instance for each test, so no
 * state carries over between tests. One test shows that the provider forwards calls only to the
 * operation assigned to it, and that a provider with no operation ignores them. Another starts
 * four threads that add at the same time while the list is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class AsyncOperationTests
    {
        readonly AsyncOperationInfo op = new AsyncOperationInfo("Work", true, AsyncOperationManager.CreateOperation(null), null);

        [Fact]
        public void ProgressProviderPassesCallsToTheOperationOfItsOwnThreadOnly()
        {
            AsyncOperationProgressProvider provider = new AsyncOperationProgressProvider();
            provider.AsyncOperationInfo = op;
            try
            {
                int id = provider.AddProgress("start", 1, 0, false, ProgressStageType.Percentage);
                provider.ReportProgress(id, "half", 50, null, ReportProgressMethod.Send);
                op.Cancel();

                // The first item added gets id 1, and the Send report is visible in ProgressInfo
                // as soon as the call returns.
                Assert.Equal(1, id);
                Assert.Equal("half", op.ProgressInfo[0].Status);
                Assert.Equal(50, op.ProgressInfo[0].PercentageComplete);
                Assert.True(provider.Canceled);

                int otherId = 0;
                bool otherCanceled = true;
                Thread other = new Thread(() =>
                {
                    // This provider is a new instance on another thread with no operation
                    // assigned, so none of its calls may reach op.
                    AsyncOperationProgressProvider none = new AsyncOperationProgressProvider();
                    otherId = none.AddProgress("x", 1, 0, false, ProgressStageType.Percentage);
                    none.ReportProgress(otherId, "y", 10, null, ReportProgressMethod.Send);
                    none.CheckHold();
                    otherCanceled = none.Canceled;
                });
                other.Start();
                other.Join();

                // With no operation, AddProgress returns int.MinValue, the report is ignored,
                // CheckHold returns at once and Canceled reads false, so op keeps its single item.
                Assert.Equal(int.MinValue, otherId);
                Assert.False(otherCanceled);
                Assert.Single(op.ProgressInfo);
            }
            finally
            {
                // Clearing the operation in finally detaches it from the provider even when an
                // assertion fails.
                provider.AsyncOperationInfo = null;
            }
        }

        [Fact]
        public void WorkersAddingProgressAtOnceWhileTheListIsReadKeepEveryItem()
        {
            // The event releases all four workers together so that their adds overlap as much as
            // possible.
            ManualResetEvent go = new ManualResetEvent(false);
            Thread[] workers = Enumerable.Range(0, 4).Select(n => new Thread(() =>
            {
                go.WaitOne();
                for (int i = 0; i < 10000; i++)
                {
                    op.AddProgress("s", 1, 0, false, ProgressStageType.Percentage);
                }
            })).ToArray();
            foreach (Thread worker in workers)
            {
                worker.Start();
            }
            go.Set();
            // Reading ProgressInfo in a loop while the workers run checks that reads do not fail
            // during concurrent adds.
            while (workers.Any(worker => worker.IsAlive))
            {
                Assert.NotNull(op.ProgressInfo);
            }

            // 4 workers times 10000 adds gives 40000; counting distinct ids checks that no add was
            // lost and no id was handed out twice.
            Assert.Equal(40000, op.ProgressInfo.Select(info => info.Id).Distinct().Count());
        }

        [Fact]
        public void PercentagesOutsideZeroToHundredAndUnknownIdsAreRejected()
        {
            // 101 is just above the allowed range and -1 just below it; id + 1 was never added, so
            // it is an unknown id.
            Assert.Throws<ArgumentOutOfRangeException>(() => op.AddProgress("s", 1, 101, false, ProgressStageType.Percentage));
            int id = op.AddProgress("s", 1, 0, false, ProgressStageType.Percentage);
            Assert.Throws<ArgumentOutOfRangeException>(() => op.ReportProgress(id, "s", -1, null, ReportProgressMethod.Send));
            Assert.Throws<ArgumentException>(() => op.ReportProgress(id + 1, "s", 1, null, ReportProgressMethod.Send));
        }

        [Fact]
        public void LabelMappingsRenameLaterStatusesOnly()
        {
            int first = op.AddProgress("copy", 1, 0, false, ProgressStageType.Percentage);
            // Mappings set after the first item leave that item's stored status as added, while
            // the report on the second item raises ProgressUpdated with the mapped label Copying.
            op.ProgressLabelMappings = new Dictionary<string, string> { { "copy", "Copying" } };
            int second = op.AddProgress("copy", 1, 0, false, ProgressStageType.Percentage);

            ProgressUpdatedEventArgs update = null;
            // The handler keeps the last event args so that status, percentage and detail can be
            // checked after the Send report.
            op.ProgressUpdated += (s, e) => update = e;
            op.ReportProgress(second, "copy", 7, new ProgressInfoDetail("d"), ReportProgressMethod.Send);

            Assert.Equal("copy", op.ProgressInfo.Single(p => p.Id == first).Status);
            Assert.Equal("Copying", update.Status);
            Assert.Equal(7, update.PercentageComplete);
            Assert.Equal("d", update.Detail.Detail);
        }

        [Fact]
        public void HoldBlocksTheWorkerUntilReleaseOrCancel()
        {
            // After Set, CheckHold returns without blocking.
            op.Set();
            op.CheckHold();
            // Each pass holds the operation, checks that a worker stays blocked in CheckHold for
            // 200 ms, then frees it (first with Release, then with Cancel) and expects the worker
            // to end within 2 seconds.
            foreach (Action free in new Action[] { op.Release, op.Cancel })
            {
                op.Hold();
                Thread worker = new Thread(op.CheckHold);
                worker.Start();
                Assert.False(worker.Join(200));
                free();
                Assert.True(worker.Join(2000));
            }
            // The Cancel pass leaves the operation canceled.
            Assert.True(op.Canceled);
        }
    }
}
