using System;
using System.Drawing.Printing;
using ElveRo.PG5.Printing;

namespace ElveRo.PG5.ModuleLabelEditor
{
    [Serializable()]
    class LESpecificPrintSettings : SpecificPrintSettings
    {
        /// <summary>
        /// start position where to print first module label
        /// </summary>
        int iStartPosition;
        /// <summary>
        /// in case where we use the start position parameter to print from the second column or from a line in the third column write the number of column where to start
        /// </summary>
        int iColumnNumber;

        /// <summary>
        /// to know if the parameter StartPosition is actually used to change the position where to print first module label
        /// </summary>
        [NonSerialized()]
        bool bStartPositionIsUsed;

        /// <summary>
        /// to know if the parameter iColumnNumber is actually used to change the position where to print first module label
        /// </summary>
        [NonSerialized()]
        bool bColumnNumberIsUsed;

        public LESpecificPrintSettings()
            : base()
        {
            InitializeSpecificValue();
        }

        public override void InitializeSpecificValue()
        {
            iStartPosition = 1;
            iColumnNumber = 1;
        }

        public int StartPosition
        {
            get { return iStartPosition; }
            set { iStartPosition = value; }
        }
 
        public int ColumnNumber
        {
            get { return iColumnNumber; }
            set { iColumnNumber = value; }
        }

        public bool StartPositionParameterIsUsed
        {
            get { return bStartPositionIsUsed; }
            set { bStartPositionIsUsed = value; }
        }

        public bool ColumnNumberParameterIsUsed
        {
            get { return bColumnNumberIsUsed; }
            set { bColumnNumberIsUsed = value; }
        }

        public void UpdatePageSettingsMargins(PageSettings pageSettings)
        {
            pageSettings.Margins.Left = LE_Global.iMARGIN_LEFT;
            pageSettings.Margins.Top = LE_Global.iMARGIN_TOP;
            pageSettings.Margins.Right = LE_Global.iMARGIN_RIGHT;
            pageSettings.Margins.Bottom = LE_Global.iMARGIN_BOTTOM;
        }
    }
}
