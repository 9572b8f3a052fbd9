/*
 * Describes paper sheets by length, width and size label, and keeps one static table of standard
 * sizes that any caller can read. The table covers A0 and A1 sheets, including lengthened
 * variants. Each entry is built with object initializers.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace ObraRix.Forms
{
    /// <summary>
    /// One sheet size: the long side, the short side and its label. The two sides are given in the
    /// same units as the table entries.
    /// </summary>
    class StandardPaperInfomation
    {
        /// <summary>
        /// 图纸长
        /// </summary>
        private int _paperLength;
        /// <summary>
        /// 图纸宽
        /// </summary>
        private int _paperWidth;
        /// <summary>
        /// 图纸实际大小
        /// </summary>
        private string _paperActualSize;





        /// <summary>
        /// 图纸长
        /// </summary>
        public int PaperLength
        {
            get { return _paperLength; }
            set { _paperLength = value; }
        }


        /// <summary>
        /// 图纸宽
        /// </summary>
        public int PaperWidth
        {
            get { return _paperWidth; }
            set { _paperWidth = value; }
        }

        /// <summary>
        /// 图纸实际大小
        /// </summary>
        public string PaperActualSize
        {
            get { return _paperActualSize; }
            set { _paperActualSize = value; }
        }




    }

    /// <summary>
    /// Holds the shared list of standard sizes in a static initializer, so the list is built once
    /// for the type.
    /// </summary>
    class StandardPaperInfomations
    {
        /// <summary>
        /// Within each family the width stays fixed and the length grows by quarter steps of the
        /// base length, rounded down. For example, A0+1/4 is 1189 × 1.25 = 1486.25, stored as 1486,
        /// and A1+1/2 is 841 × 1.5 = 1261.5, stored as 1261.
        /// </summary>
        public static List<StandardPaperInfomation> _standardPaperInfomations = new List<StandardPaperInfomation>()
          {
           new StandardPaperInfomation() { PaperLength=1189,PaperWidth=841,PaperActualSize="A0" },
           new StandardPaperInfomation() { PaperLength = 1486, PaperWidth = 841, PaperActualSize = "A0+1/4" },
           new StandardPaperInfomation() { PaperLength = 1783, PaperWidth = 841, PaperActualSize = "A0+1/2" },
           new StandardPaperInfomation() { PaperLength = 2080,PaperWidth=841,PaperActualSize="A0+3/4"},
           new StandardPaperInfomation() { PaperLength = 2378,PaperWidth=841,PaperActualSize="A0+1"},

           new StandardPaperInfomation() { PaperLength = 841,PaperWidth=594,PaperActualSize="A1"},
           new StandardPaperInfomation() { PaperLength = 1051,PaperWidth=594,PaperActualSize="A1+1/4" },
           new StandardPaperInfomation() { PaperLength = 1261, PaperWidth = 594, PaperActualSize = "A1+1/2" },
           new StandardPaperInfomation() { PaperLength = 1471,PaperWidth=594,PaperActualSize="A1+3/4"},
           new StandardPaperInfomation() { PaperLength = 1682,PaperWidth=594,PaperActualSize="A1+1"},
           new StandardPaperInfomation() { PaperLength = 1892,PaperWidth=594,PaperActualSize="A1+5/4"},
           new StandardPaperInfomation() { PaperLength = 2102,PaperWidth=594,PaperActualSize="A1+3/2"},



          };
        /// <summary>
        /// Returns the same list object as the public field, so any change made through either one
        /// is seen by every caller.
        /// </summary>
        public static List<StandardPaperInfomation> standardPaperInfomations
        {
            get { return _standardPaperInfomations; }
        }

    }



}
