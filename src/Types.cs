using Chris.Util;

namespace QuaroTec.NOP.UM
{
	/// <summary>
	/// 资源管理类型
	/// </summary>
	public enum ResourceTypeManagerType
	{
        /// <summary>
        /// 不管理
        /// </summary>
        NoManage,
		/// <summary>
		/// 系统管理表
		/// </summary>
		ManagedTable,
        /// <summary>
        /// 系统之外管理表
        /// </summary>
        OtherTable,
	}

    /// <summary>
    /// 资源类型
    /// </summary>
    public enum ResourceTypeType
    {
        /// <summary>
        /// 按照ID类型
        /// </summary>
        ID,
        /// <summary>
        /// 按照名称型
        /// </summary>
        Name,
    }

	/// <summary>
	/// 所有权类型
	/// </summary>
	public enum OwnerType
	{
		/// <summary>
		/// 用户
		/// </summary>
		User = 0,
		/// <summary>
		/// 用户组
		/// </summary>
		UserGroup = 1,
		/// <summary>
		/// 角色
		/// </summary>
		Role = 2,
	}
}
