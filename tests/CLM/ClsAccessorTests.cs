/*
 * Tests ClsAccessor, the client of the Central License Service, against a server that refuses to
 * connect. The tests cover the retry dialog loop that ends in an exception, the answers given when
 * no modules are present, the rejection of an unvalidated section read, and what disconnecting and
 * disposing allow afterwards.
 */
using System;
using Valnenix.CLM;
using Valnenix.CLM.CLS.Exceptions;
using Valnenix.PCAS.ServerInterface;
using Xunit;

namespace Valnenix.Tests.CLM
{
    public class ClsAccessorTests : ClmTestBase
    {
        [Fact]
        public void ConnectAndGetReady_RefusingServer_RetriesUntilOk_ThenThrows()
        {
            using (var accessor = new ClsAccessor(Id, new OasConnectInfo()))
            using (var script = new DialogScript())
            {
                // Records the first error dialog, answers Retry, records the second, then answers
                // OK, which is expected to end the retrying.
                script.Then(script.Record(), script.Click("Retry"), script.Record(), script.Click("OK"));
                LicensingException x = Assert.Throws<LicensingException>(() => accessor.ConnectAndGetReady());

                Assert.Equal((int)ServerErrorCode.BadInitializationService, x.ErrorCode);
                // Two records, one for each error dialog; the second is expected to say that the
                // server could not be reached.
                Assert.Equal(2, script.Seen.Count);
                Assert.Contains("could not be reached", script.Seen[1]);
                Assert.False(accessor.IsConnectedToServer);
                Assert.False(accessor.IsReadyForChecks);
            }
        }

        [Fact]
        public void WithoutModules_SeatAndSubscriptionAreFree_QuotasDenied()
        {
            using (var accessor = new ClsAccessor(Id, new OasConnectInfo()))
            {
                int remaining, total;
                double days;
                bool unlimited;

                // With no modules, a seat and unlimited time are expected to be granted, and each
                // database or server quota call to be denied.
                Assert.True(accessor.DoesClientHaveSeat(out remaining, out total));
                accessor.GetDaysRemaining(out days, out unlimited);
                Assert.True(unlimited);
                Assert.Equal(QuotaErrorCode.permissionDenied, accessor.IsDatabaseQuotaLicensed("DB", Guid.Empty, out remaining));
                Assert.Equal(QuotaErrorCode.permissionDenied, accessor.AddDatabaseToQuotaLicense("DB", Guid.Empty));
                Assert.Equal(QuotaErrorCode.permissionDenied, accessor.IsServerQuotaLicensed("EXCH01", out remaining));
                Assert.Equal(QuotaErrorCode.permissionDenied, accessor.AddServerToQuotaLicense("EXCH01"));
            }
        }

        [Fact]
        public void UnvalidatedSectionRead_IsRejectedBeforeAnyServerCall()
        {
            using (var accessor = new ClsAccessor(Id, new OasConnectInfo()))
            {
                // The validation flag is false, so the read is expected to throw before any server
                // call; no dialog script is needed.
                Assert.Throws<LicensingException>(() => accessor.GetLicenseSection("License", false, false));
            }
        }

        [Fact]
        public void DisconnectThenDispose_LaterUseThrows()
        {
            var accessor = new ClsAccessor(Id, new OasConnectInfo());
            accessor.Disconnect();
            Assert.False(accessor.IsConnectedToServer);
            accessor.Dispose();
            // A second Dispose is expected not to throw; only using the accessor after disposal
            // does.
            accessor.Dispose();

            Assert.Throws<ObjectDisposedException>(() => accessor.Disconnect());
            Assert.Throws<ObjectDisposedException>(() => accessor.IsReadyForChecks);
        }
    }
}
