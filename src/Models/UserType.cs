namespace MelsaZo.Models
{
    /// <summary>
    /// 用户类型
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// 未知（没有用户类型信息）
        /// </summary>
        Unknown,

        /// <summary>
        /// 普通用户
        /// </summary>
        Normal,

        /// <summary>
        /// 访客
        /// </summary>
        Guest
    }
}
