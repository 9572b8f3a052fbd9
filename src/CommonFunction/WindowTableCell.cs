/*
 * One row of a door and window schedule: its number, its DWSize, how many occur and a remark.
 * Count starts at zero and the other properties start null.
 */
#region


#endregion

namespace ObraRix.CommonFunction
{
    public class WindowTableCell
    {
        /// <summary>
        ///     门窗编号
        /// </summary>
        public string WindowNumber { get; set; }

        /// <summary>
        ///     门窗尺寸
        /// </summary>
        public DWSize Size { get; set; }

        /// <summary>
        ///     门窗数量
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        ///     门窗备注
        /// </summary>
        public string Remark { get; set; }
    }
}
