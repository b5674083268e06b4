/*
 * Tests that LocationDetail lists the server locations with their display texts, and that
 * ServiceEndpointNameResolver builds the endpoint name for each location and for both service
 * kinds.
 */
using System.Linq;

using Valnenix.Controls.Licensing;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class LocationTests
    {
        [Fact]
        public void EveryLocationIsListedWithItsDescription()
        {
            var locations = LocationDetail.GetPossibleLocations();

            // The list order is None, Undefined, NorthAmerica, Europe, and None is shown as
            // Default.
            Assert.Equal(new[] { ServerLocation.None, ServerLocation.Undefined, ServerLocation.NorthAmerica, ServerLocation.Europe }, locations.Select(l => l.Location).ToArray());
            Assert.Equal(new[] { "Default", "Not defined", "North America", "Europe" }, locations.Select(l => l.ToString()).ToArray());
        }

        [Fact]
        public void AnUndefinedValueDescribesItselfByNumber()
        {
            // A value with no description, here 7 cast to ServerLocation, is shown as its number.
            Assert.Equal("7", new LocationDetail((ServerLocation)7).ToString());
        }

        [Fact]
        public void EndpointNamesCarryTheLocationExceptForTheDefault()
        {
            // None gives the bare endpoint name, each other location adds an underscore and its
            // name, and passing true switches to the server service names.
            Assert.Equal(new[] { "WSHttpBinding_ILicensorService", "WSHttpBinding_ILicensorService_Undefined", "WSHttpBinding_ILicensorService_NorthAmerica", "WSHttpBinding_ILicensorService_Europe" },
                LocationDetail.GetPossibleLocations().Select(l => ServiceEndpointNameResolver.GetEndpointNameForService(l.Location, false)).ToArray());
            Assert.Equal("WSHttpBinding_ILicensorServerService_Europe", ServiceEndpointNameResolver.GetEndpointNameForService(ServerLocation.Europe, true));
            Assert.Equal("WSHttpBinding_ILicensorServerService", ServiceEndpointNameResolver.GetEndpointNameForService(ServerLocation.None, true));
        }
    }
}
