/*
 * Lookup tables for door and window numbering, keyed by type: one maps type attributes to schedule
 * numbers, and the other maps a DWSize to the fixed number tail.
 */
#region

using System.Collections.Generic;

#endregion

namespace ObraRix.CommonFunction
{
    public class WindowNumberStd
    {
        /// <summary>
        ///     类型+类型属性 对多个汇总表门窗编号
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> DwAttrs { get; set; }

        /// <summary>
        ///     类型+门窗尺寸 固定编号规则后3位 但要去除汇总表中定义的前缀 比如:如门M1923 应为M01923
        /// </summary>
        public Dictionary<string, Dictionary<DWSize, string>> Sizemantissaes { get; set; }
    }
}
