/*
 * Plain data holder for one feedback record: an identifier, a company, a network address and
 * several hardware description fields, all kept as strings, plus a free remark. It has no behavior
 * and no validation, and every property starts out null.
 */
#region


#endregion

namespace ObraRix.CommonFunction
{
    class UserFeedback
    {
        /// <summary>
        ///     uuid
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     公司名称
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        ///     IP 地址
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        ///     CPU
        /// </summary>
        public string CPU { get; set; }

        /// <summary>
        ///     存储内存
        /// </summary>
        public string InternalStorage { get; set; }

        /// <summary>
        ///     显卡
        /// </summary>
        public string GraphicsCard { get; set; }

        /// <summary>
        ///     硬盘容量
        /// </summary>
        public string HardDisk { get; set; }

        /// <summary>
        /// Free-text note with no format rule.
        /// </summary>
        public string Remark { get; set; }
    }
}
