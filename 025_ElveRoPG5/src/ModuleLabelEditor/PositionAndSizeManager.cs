/*
 * Keeps one rectangle, given by a position, a width and a height, together with a movable origin,
 * and computes its corners and marker points. The plain corner properties ignore the origin, while
 * the Ref properties add it, so moving the origin shifts every Ref point without changing the
 * rectangle. A label creates one instance and passes it to all its elements, which makes the
 * origin state shared by the whole label. An optional title width splits the rectangle into a left
 * title zone, a middle part and a right title zone of that same width.
 */
using System.Drawing;

// manager for drawing position and size, manage origine, parent absolute position for each element in the label

namespace ElveRo.PG5.ModuleLabelEditor
{
    internal class PositionAndSizeManager
    {
        private int iX, iY; // X and Y Coordinates
        private int iHeight, iWidth;
        private int iVerticalTitleWidth;
        /// <summary>
        /// The origin is added only by the Ref properties; both constructors start it at (0,0).
        /// </summary>
        private int iXOrigine, iYOrigine; // X and Y Coordinates to upper left element reference for the update the current position (IX, iY) -> absoluteposition
        /// <summary>For devices label and label where only one zone needed </summary>
        public PositionAndSizeManager(int iX, int iY, int iWidth, int iHeight)
        {
            this.iX = iX;
            this.iY = iY;
            this.iWidth = iWidth;
            this.iHeight = iHeight;
            // A zero title width makes RefTopTitleLeft equal RefTopLeft and RefTopTitleRight equal
            // RefTopRight, so both title zones have no width.
            iVerticalTitleWidth = 0;
            iXOrigine = iYOrigine = 0;
        }

        /// <summary>For other label, manage two vertical zones </summary>
        public PositionAndSizeManager(int iX, int iY, int iWidth, int iHeight, int iVerticalTitleWidth)
        {
            this.iX = iX;
            this.iY = iY;
            this.iWidth = iWidth;
            this.iHeight = iHeight;
            this.iVerticalTitleWidth = iVerticalTitleWidth;
            iXOrigine = iYOrigine = 0;
        }

        /// <summary>element top left corner </summary>
        public Point TopLeft
        {
            get
            {
                // The plain corners leave the origin out and give the rectangle as constructed.
                return new Point(iX, iY);
            } // get
        }

        /// <summary>element top right corner </summary>
        public Point TopRight
        {
            get
            {
                return new Point(iX + iWidth, iY);
            } // get
        }

        /// <summary>element bottom left corner </summary>
        public Point BottomLeft
        {
            get
            {
                return new Point(iX, iY + iHeight);
            } // get
        }

        /// <summary>element bottom right corner </summary>
        public Point BottomRight
        {
            get
            {
                return new Point(iX + iWidth, iY + iHeight);
            } // get
        }

        /* start from reference point */
        /// <summary>element top left corner from reference point </summary>
        public Point RefTopLeft
        {
            get
            {
                return new Point(iXOrigine + iX, iYOrigine + iY);
            } // get
        }

        /// <summary>element top middle from reference point </summary>
        public Point RefTopMiddle
        {
            get
            {
                // Integer division: a width of 81 puts the middle 40 pixels from the left edge.
                return new Point(iXOrigine + iX + iWidth / 2, iYOrigine + iY);
            } // get
        }

        /// <summary>element left title zone vertical left position from reference point </summary>
        public Point RefTopTitleLeft
        {
            get
            {
                // Example: X 7, width 80, title width 20 and origin X 100 give RefTopLeft.X 107,
                // RefTopTitleLeft.X 127, RefTopTitleRight.X 167 and RefTopRight.X 187.
                return new Point(iXOrigine + iX + iVerticalTitleWidth, iYOrigine + iY);
            } // get
        }

        /// <summary>element vertical title right position from reference point </summary>
        public Point RefTopTitleRight
        {
            get
            {
                return new Point(iXOrigine + iX + iWidth - iVerticalTitleWidth, iYOrigine + iY);
            } // get
        }

        /// <summary> element top right corner from reference point </summary>
        public Point RefTopRight
        {
            get
            {
                return new Point(iXOrigine + iX + iWidth, iYOrigine + iY);
            } // get
        }

        /// <summary>element buttom left corner from reference point </summary>
        public Point RefBottomLeft
        {
            get
            {
                return new Point(iXOrigine + iX, iYOrigine + iY + iHeight);
            } // get
        }

        /// <summary> element buttom middle from reference point </summary>
        public Point RefBottomMiddle
        {
            get
            {
                return new Point(iXOrigine + iX + iWidth / 2, iYOrigine + iY + iHeight);
            } // get
        }

        /// <summary>element buttom right corner from reference point </summary>
        public Point RefBottomRight
        {
            get
            {
                return new Point(iXOrigine + iX + iWidth, iYOrigine + iY + iHeight);
            } // get
        }

        /// <summary>    element origine </summary>
        public Point Origine
        {
            get 
            {
                return new Point(iXOrigine, iYOrigine);
            }
            set
            {
                // Only the origin changes; position, size and title width stay as constructed.
                iXOrigine = value.X;
                iYOrigine = value.Y;
            }
        }

        /// <summary>get the size of this element </summary>
        public Size Size
        {
            get
            {
                return new Size(iWidth, iHeight);
            }
        }

        /// <summary>   return true if point is in this element (from ref) </summary>
        public bool IsInRef(Point point) 
        {
            // All four bounds are inclusive, so a point on the right or bottom edge counts as
            // inside; the point must use the same coordinates as the origin.
            if ((point.X >= RefTopLeft.X) && (point.X <= RefTopRight.X) && (point.Y >= RefTopLeft.Y) && (point.Y <= RefBottomLeft.Y))
            {
                return true;
            }
            return false;
        }

    }
}
