/*
 * Groups schedule rows under a single door or window type; the row list is null until it is
 * assigned.
 */
#region

using System.Collections.Generic;

#endregion

namespace ObraRix.CommonFunction {
    public class WindowTableModel {
        /// <summary>
        ///     门窗类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        ///     当前类型门窗信息
        /// </summary>
        public List<WindowTableCell> WindowTableCells { get; set; }
    }
}
