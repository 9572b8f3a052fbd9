using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
namespace ObraRix.Forms
{
    class ViewPaperInfomation
    {
        /// <summary>
        /// 序号
        /// </summary>
        private int _serialNumber;
        /// <summary>
        /// 名字
        /// </summary>
        private string _paperName;
        /// <summary>
        /// 图纸大小
        /// </summary>
        private List<string> _paperSize;
        /// <summary>
        /// 打印比例
        /// </summary>
        private string _printScale;


        /// <summary>
        /// 选择的图纸尺寸
        /// </summary>
        private string _selectedPaperSize;


        /// <summary>
        /// 布局对象的ObjectId
        /// </summary>
        private ObjectId _objectId;
        /// <summary>
        /// 布局对象的范围
        /// </summary>
        private Extents2d _extents2d;





        /// <summary>
        /// 序号
        /// </summary>
        public int SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        /// <summary>
        /// 名字
        /// </summary>
        public string PaperName
        {
            get { return _paperName; }
            set { _paperName = value; }

        }

        /// <summary>
        /// 图纸大小
        /// </summary>

        public List<string> PaperSize
        {
            get { return _paperSize; }
            set { _paperSize = value; }
        }

        /// <summary>
        /// 打印比例
        /// </summary>
        public string PrintScale
        {
            get { return _printScale; }
            set { _printScale = value; }
        }

        /// <summary>
        /// 选择的图纸尺寸
        /// </summary>
        public string SelectedPaperSize
        {
            get { return _selectedPaperSize; }
            set { _selectedPaperSize = value; }
        }

        /// <summary>
        /// 布局对象的ObjectId
        /// </summary>
        public ObjectId ObjectId
        {
            get { return _objectId; }
            set { _objectId = value; }
        }

        /// <summary>
        /// 布局对象的范围
        /// </summary>
        public Extents2d Extents2D
        {
            get { return _extents2d; }
            set { _extents2d = value; }
        }


    }
}
