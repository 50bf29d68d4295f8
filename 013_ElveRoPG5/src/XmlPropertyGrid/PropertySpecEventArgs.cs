/*
 * Carries one property spec and a value through the bag's get and set events, so a handler can
 * read or replace the value the grid receives or stores.
 */
using System;
namespace ElveRo.PG5.XmlPropertyGrid {
    /// <summary>
    /// Provides event data for property-specific events in the <see cref="PropertyGrid">PropertyGrid</see> control.
    /// </summary>
    public class PropertySpecEventArgs:EventArgs {
        PropertySpec     property;
        object           val;

        /// <summary>
        /// Constructs a new <see cref="PropertySpecEventArgs">PropertySpecEventArgs</see> object.
        /// </summary>
        public PropertySpecEventArgs(PropertySpec property, object val) {
            this.property = property;
            this.val = val;
        }

        public PropertySpec Property {
            get { return property; }
        }

        public object Value {
            get { return val; }
            // Settable so that a get handler such as PropertyTable.OnGetValue can fill in the
            // value to return.
            set { val = value; }
        }
    }
}
