/*
 * Stores one layer's settings in private fields behind plain get/set properties, with no
 * validation and no conversion between them. It keeps no reference to a drawing or a layer record,
 * so setting a property changes nothing in a drawing; other code must copy values in and out. A
 * new instance holds defaults: null for the strings and color, false for the flags, and zero for
 * the id.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace ObraRix.CommonFunction
{
    public class LyrObj
    {
        #region 一、图层属性类变量
        /// <summary>
        /// The setter accepts a null or empty name unchecked, so callers that look layers up by
        /// this name must guard against it.
        /// </summary>
        private string _Name; //图层名称
        private bool _IsOff;//图层开状态
        private bool _IsFrozen;//图层冻结状态
        private bool _IsLocked;//图层锁定状态
        private Color _ColorType;//图层ACI
        private string _LyrLineType;//图层线型
        /// <summary>
        /// If never set, this holds the enum's default zero value, not a weight read from any
        /// layer.
        /// </summary>
        private LineWeight _LyrLineWeight;//图层线宽
        private Transparency _Transparency;//图层透明度
        /// <summary>
        /// Kept as a plain int rather than an ObjectId, so it carries no tie to a database.
        /// </summary>
        private int _PlotStyleColorId;//图层打印样式Id
        private bool _IsPlottable;//图层是否可打印
        private bool _VptVisibile;//图层是否在当前布局显示
        private string _Illustration;//备注
        #endregion

        #region 二、CAD图层属性对象
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public bool IsOff
        {
            get { return _IsOff; }
            set { _IsOff = value; }
        }

        public bool IsFrozen
        {
            get { return _IsFrozen; }
            set { _IsFrozen = value; }
        }

        public bool IsLocked
        {
            get { return _IsLocked; }
            set { _IsLocked = value; }
        }

        public Color ColorType
        {
            get { return _ColorType; }
            set { _ColorType = value; }
        }

        public string LyrLineType
        {
            get { return _LyrLineType; }
            set { _LyrLineType = value; }
        }

        public LineWeight LyrLineWeight
        {
            get { return _LyrLineWeight; }
            set { _LyrLineWeight = value; }
        }

        public Transparency Transparency
        {
            get { return _Transparency; }
            set { _Transparency = value; }
        }
        public int PlotStyleColorId
        {
            get { return _PlotStyleColorId; }
            set { _PlotStyleColorId = value; }
        }

        public bool IsPlottable
        {
            get { return _IsPlottable; }
            set { _IsPlottable = value; }
        }

        public bool VptVisibile
        {
            get { return _VptVisibile; }
            set { _VptVisibile = value; }
        }

        /// <summary>
        /// Free text with no length or content rule, and null until assigned.
        /// </summary>
        public string Illustration
        {
            get { return _Illustration; }
            set { _Illustration = value; }
        }
        #endregion
    }
}
