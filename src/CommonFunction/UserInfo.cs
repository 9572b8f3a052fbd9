/*
 * Plain string holder for a user account's id, phone number and e-mail, with no validation; each
 * property is null until it is set.
 */
#region


#endregion

namespace ObraRix.CommonFunction {
    class UserInfo {
        /// <summary>
        ///     用户账号
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        ///     电话号码
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        ///     邮箱账户
        /// </summary>
        public string EMail { get; set; }
    }
}
