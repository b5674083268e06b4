using System;
using System.Collections.Generic;

namespace Valnenix.Controls.Licensing
{
    /// <summary>
    /// This class defines a user-friendly description for each of the possible
    /// <see cref="ServerLocation"/> values.
    /// </summary>
    public class LocationDetail
    {
        /// <summary>
        /// Gets the <see cref="ServerLocation"/> value for this object.
        /// </summary>
        public ServerLocation Location { get ; private set; }

        /// <summary>
        /// Gets the numeric value of the <see cref="ServerLocation"/> for this object.
        /// </summary>
        public int NumericValue
        {
            get
            {
                // Exposes the raw enum value, for example for binding a list control's value
                // member.
                return (int)Location;
            }
        }

        /// <summary>
        /// Constructs a new <see cref="LocationDetail"/> object to represent the specified value.
        /// </summary>
        /// <param name="location"></param>
        public LocationDetail(ServerLocation location)
        {
            Location = location;
        }

        /// <summary>
        /// Gets the list of all possible <see cref="LocationDetail"/> values.
        /// </summary>
        /// <remarks>
        /// If the <see cref="ServerLocation"/> enum is modified adding another value for a new
        /// server location, add the <see cref="LocationDescritpion"/> attribute to describe how
        /// the new enum option should display in the user-interface.
        /// </remarks>
        /// <returns></returns>
        public static List<LocationDetail> GetPossibleLocations()
        {
            List<LocationDetail> locations = new List<LocationDetail>();

            // One entry per declared ServerLocation member, in the order Enum.GetValues returns
            // them.
            Array values = Enum.GetValues(typeof(ServerLocation));
            // An enum with no members yields an empty list, never null.
            if (values.Length > 0)
            {
                foreach (var locationValue in values)
                {
                    locations.Add(new LocationDetail((ServerLocation)locationValue));
                }
            }

            return locations;
        }

        /// <summary>
        /// Get the user-friendly description for this <see cref="ServerLocation"/>.
        /// </summary>
        /// <returns>The user-friendly display of <see cref="ServerLocation"/>that is
        /// in the <see cref="LocationDetail"/> as specified in <see cref="LocationDescritpion"/>.  If
        /// no <see cref="LocationDescritpion"/> attribute for the value, then the value is returned
        /// as the default.</returns>
        public override string ToString()
        {
            // For a defined value this is the member name, which GetMember then looks up. An
            // undefined value formats as a number, GetMember finds nothing, and the number itself
            // is returned.
            string returnString = Location.ToString();

            var items = typeof(ServerLocation).GetMember(returnString);
            if (items != null && items.Length > 0)
            {
                // Attributes are not inherited here, and only the first LocationDescritpion on the
                // member is used.
                object[] attributes = items[0].GetCustomAttributes(typeof(LocationDescritpion), false);
                if (attributes != null && attributes.Length > 0)
                {
                    returnString = ((LocationDescritpion)attributes[0]).Text;
                }
            }

            return returnString;
        }
    }

    /// <summary>
    /// Custom attribute for providing user-friendly description for each
    /// <see cref="ServerLocation"/>.
    /// </summary>
    class LocationDescritpion : Attribute
    {
        /// <summary>
        /// The user-friendly description for the location.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Constructs a new <see cref="LocationDescritpion"/> attribute.
        /// </summary>
        /// <param name="text">User-friendly description for the location.</param>
        public LocationDescritpion(string text)
        {
            Text = text;
        }
    }
}
