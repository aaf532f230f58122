using Chris.Util;

namespace QuaroTec.NOP.UM
{
	/// <summary>
	/// 权限对象
	/// </summary>
	public class Permission
	{
		/// <summary>
		/// 权限所有
		/// </summary>
		public static int RightAll = -1;
        /// <summary>
        /// 资源类型所有
        /// </summary>
        public static int ResourceTypeAll = 0;

        #region 成员
        /// <summary>
        /// RightAll has every bit set, so VerifyRight succeeds for any requested mask.
        /// </summary>
        private int right = RightAll;
        private int resourceType = ResourceTypeAll;
        private string resourceIdentityDescription = null;
		private object tag = null;
		#endregion

		#region 方法区
		/// <summary>
		/// Permission构造函数
		/// </summary>
        /// <remarks>
        /// 默认为RightAll, ResourceTypeAll, null
        /// </remarks>
		public Permission() : this(RightAll, ResourceTypeAll, null)
		{
		}

		/// <summary>
		/// Permission构造函数
		/// </summary>
		/// <param name="right">权限</param>
		/// <param name="resourceType">资源类型</param>
        /// <param name="resourceIdentityDescription">资源的标识描述</param>
		public Permission(int right, int resourceType, string resourceIdentityDescription)
		{
			this.Right = right;
			this.ResourceType = resourceType;
			this.ResourceIdentityDescription = resourceIdentityDescription;
		}
		#endregion

		#region 属性区
		/// <summary>
		/// 权限
		/// </summary>
		public int Right
		{
			get
			{
				return right;
			}
			set
			{
				right = value;
			}
		}

		/// <summary>
		/// 资源类型
		/// </summary>
		public int ResourceType
		{
			get
			{
				return resourceType;
			}
			set
			{
				resourceType = value;
			}
		}

		/// <summary>
		/// 资源的标识描述
		/// </summary>
		public string ResourceIdentityDescription
		{
			get
			{
				return resourceIdentityDescription;
			}
			set
			{
                // Values that fail verification are silently ignored and the previous value is
                // kept. In the constructor that leaves the field null, which then lets any
                // identity pass.
                if (ResourceIdentityDescriptionHelper.VerifyMultiResourceIdentityDescription(value))
				{
					resourceIdentityDescription = value;
				}
			}
		}

		/// <summary>
		/// 附加对象
		/// </summary>
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}
		#endregion

		#region 方法区
        /// <summary>
        /// 按照指定资源ID类型权限检查
        /// </summary>
        /// <remarks>
        /// 若该对象标识的资源ID为null则检查通过
        /// </remarks>
        /// <param name="right">需要什么权限</param>
        /// <param name="resourceType">需要什么资源类型</param>
        /// <param name="resourceID">资源ID</param>
        /// <returns>检查结果</returns>
        public bool VerifyPermission(int right, int resourceType, int resourceID)
        {
            // The numeric id is turned into an identity description, e.g. id 42 becomes Prefix.ID
            // + "42".
            return VerifyPermissionWithResourceIdentityDescription(right, resourceType, ResourceIdentityDescriptionHelper.Prefix.ID + resourceID.ToString());
        }

        /// <summary>
        /// 按照指定名称资源ID类型权限检查
        /// </summary>
        /// <remarks>
        /// 若该对象标识的资源ID为null则检查通过
        /// </remarks>
        /// <param name="right">需要什么权限</param>
        /// <param name="resourceType">需要什么资源类型</param>
        /// <param name="resourceName">资源名称</param>
        /// <returns>检查结果</returns>
        public bool VerifyPermission(int right, int resourceType, string resourceName)
        {
            // A null resourceName still yields a non-null description (just the prefix), so the
            // null shortcut below does not apply.
            return VerifyPermissionWithResourceIdentityDescription(right, resourceType, ResourceIdentityDescriptionHelper.Prefix.Name + resourceName);
        }

        /// <summary>
        /// 按照指定资源标识描述权限检查
        /// </summary>
        /// <remarks>
        /// 若该对象标识的资源标识描述为null则检查通过
        /// </remarks>
        /// <param name="right">需要什么权限</param>
        /// <param name="resourceType">需要什么资源类型</param>
        /// <param name="resourceIdentityDescription">资源标识描述</param>
        /// <returns>检查结果</returns>
        public bool VerifyPermissionWithResourceIdentityDescription(int right, int resourceType, string resourceIdentityDescription)
		{
            //1、检查资源类型
			if (this.resourceType != ResourceTypeAll && this.resourceType != resourceType)
			{
				// Unless this permission is on ResourceTypeAll, the type must match exactly; a request
				// for ResourceTypeAll does not match a specific type here.
				return false;
			}

            //2、检查权限
            if (!VerifyRight(right))
			{
				return false;
			}

            //3、检查标识是否包含
            if (this.resourceIdentityDescription == null || resourceIdentityDescription == null)
            {
                // A null identity on either side means no identity restriction, so the check
                // passes.
                return true;
            }
            // Argument order matters: the requested description comes first and this permission's
            // description second.
            return ResourceIdentityDescriptionHelper.VerifyResourceIdentityDescription(
                resourceIdentityDescription, this.resourceIdentityDescription);
		}

		/// <summary>
		/// 检查权限
		/// </summary>
		/// <param name="right">权限</param>
		/// <returns>true 包含所检验的权限</returns>
		public bool VerifyRight(int right)
		{
			// Every requested bit must be held, e.g. held 6 (0110) & requested 2 (0010) == 2
			// passes, while requested 1 fails. A request of 0 always passes.
			return ((this.right & right) == right);
		}
		#endregion
	}
}
