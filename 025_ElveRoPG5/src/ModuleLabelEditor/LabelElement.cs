/*
 * Defines the abstract base for the elements drawn on a module label. The constructor stores the
 * shared position-and-size manager, asks the subclass to read its properties from its XML element,
 * and then clears the inverted-drawing flag. Subclasses supply Draw and the XML reading.
 */
using System.Xml;
using System.Drawing;

namespace ElveRo.PG5.ModuleLabelEditor
{
    //===========================================================================================
    //
    //===========================================================================================
    abstract class LabelElement
    {
        protected PositionAndSizeManager positionAndSizeManager;
        protected bool bDrawInverted;
        /// <summary>
        /// The overridden GetPropertiesFromXMLPropertyCategory runs before the subclass constructor
        /// body, so it can use positionAndSizeManager but not state set in that body.
        /// </summary>
        public LabelElement(PositionAndSizeManager positionAndSizeManager, XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties)
        {
            this.positionAndSizeManager = positionAndSizeManager;
            GetPropertiesFromXMLPropertyCategory(xLabelSubElement, commonLabelProperties);
            // Runs after the XML is read, so an override that sets bDrawInverted has its value
            // reset to false here.
            bDrawInverted = false;

        } // LabelElement()

        public abstract void Draw(Graphics graphic);
        public bool DrawInverted
        {
            get { return bDrawInverted; }
            set { bDrawInverted = value; }
        } // DrawInverted()
        protected abstract void GetPropertiesFromXMLPropertyCategory(XmlElement xLabelSubElement, CommonLabelProperties commonLabelProperties);

    } //abstract class LabelElement


} //namespace ElveRo.PG5.ModuleLabelEditor
