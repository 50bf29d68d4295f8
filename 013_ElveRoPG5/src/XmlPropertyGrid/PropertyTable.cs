/*
 * Keeps property values in a hash table keyed by property name. Direct indexer access and the
 * bag's get and set events all use that same table.
 */
using System.Collections;

namespace ElveRo.PG5.XmlPropertyGrid {
    /// <summary>
    /// Implements a property bag using a hash table.
    /// </summary>
    public class PropertyTable : PropertyBag {
        private Hashtable    propValues;

        /// <summary>
        /// Constructs a new <see cref="PropertyTable">PropertyTable</see> object.
        /// </summary>
        public PropertyTable() {
            propValues = new Hashtable ();
        }

        public object this[ string key ] {
            get {
                // A key that was never set reads back as null, because Hashtable returns null for
                // missing keys.
                return propValues[key];
            }
            set {
                propValues[key] = value;
            }
        }

        protected override void OnGetValue( PropertySpecEventArgs e ) {
            // Fills the event value from the table before the base handler runs, so the base sees
            // the stored value.
            e.Value = propValues[e.Property.Name];
            base.OnGetValue(e);
        }

        protected override void OnSetValue( PropertySpecEventArgs e ) {
            propValues[e.Property.Name] = e.Value;
            base.OnSetValue(e);
        }
    }
}
