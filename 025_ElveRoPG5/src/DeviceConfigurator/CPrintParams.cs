/*
 * Bundles the arguments of one PrintSlotData call so that PrintFormatter can hold back a slot
 * whose name column reads "+" and replay the call later with the same node, column data, category
 * and indent level.
 */
using System.Xml;

using ElveRo.PG5.Printing;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.PropertyScript;


namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// All fields are public and set only by the constructor; PrintFormatter keeps at most one
    /// instance at a time in savePrintParams.
    /// </summary>
    internal sealed class CPrintParams
    {
        public System.Xml.XmlNode slotNode;
        public string objectName;
        public string slotName;
        public SlotColumnData slotColumnData;
        public LanverexObjectData slotData;
        public XmlNode objectNode;
        public LanverexObjectData slotCategoryData;
        public int identlevel;
        public CPrintParams(System.Xml.XmlNode slotNode, string objectName, string slotName, SlotColumnData slotColumnData, LanverexObjectData slotData, XmlNode objectNode, LanverexObjectData slotCategoryData, int identlevel)
        {
            this.slotNode = slotNode;
            this.objectName = objectName;
            this.slotName = slotName;
            this.slotColumnData = slotColumnData;
            this.slotData = slotData;
            this.objectNode = objectNode;
            this.slotCategoryData = slotCategoryData;
            this.identlevel = identlevel;
        }

    }
}
