using Chris.Util;

namespace QuaroTec.NOP.UM
{
	/// <summary>
	/// 按名称型的资源类型
	/// </summary>
	public class ResourceTypeName : ResourceType
	{
		/// <summary>
		/// ResourceTypeName构造函数
		/// </summary>
		public ResourceTypeName()
            : base()
		{
		}

		/// <summary>
		/// ResourceTypeName构造函数
		/// </summary>
		/// <param name="id">资源类型ID</param>
		public ResourceTypeName(int id)
			: base(id)
		{
		}

		/// <summary>
		/// ResourceTypeName构造函数
		/// </summary>
		/// <param name="id">资源类型ID</param>
		/// <param name="name">资源类型名称</param>
		/// <param name="description">资源类型描述</param>
		public ResourceTypeName(int id, string name, string description)
			: base(id, name, description)
		{

		}

        /// <summary>
        /// 从该资源类型中增加资源
        /// </summary>
        /// <param name="resource">按名称型资源</param>
        /// <returns>true-有效的资源并且不存在于资源列表中</returns>
        public override bool AddResource(Resource resource)
        {
            // Only ResourceName instances are accepted. Any other Resource subtype, or null,
            // returns false and leaves the list untouched.
            if (resource != null && resource is ResourceName)
            {
                // The cast selects the ResourceName overload below, not this override, so the call
                // does not recurse.
                return AddResource((ResourceName)resource);
            }
            return false;
        }
        /// <summary>
        /// 从该资源类型中增加资源
        /// </summary>
        /// <param name="resource">按名称型资源</param>
        /// <returns>true-有效的资源并且不存在于资源列表中</returns>
        public bool AddResource(ResourceName resource)
        {
            // Passes the base result straight through; per the summary, true only when the
            // resource is valid and not already listed.
            return base.AddResource(resource);
        }

        /// <summary>
        /// 从该资源类型中移除资源
        /// </summary>
        /// <param name="resource">按名称型资源</param>
        /// <returns>true-资源为按名称型资源</returns>
        public override bool RemoveResource(Resource resource)
        {
            if (resource != null && resource is ResourceName)
            {
                // The removal result is discarded here.
                RemoveResource((ResourceName)resource);
                // True only means the type matched, not that the resource was actually present.
                return true;
            }
            return false;
        }
        /// <summary>
        /// 从该资源类型中移除资源
        /// </summary>
        /// <param name="resource">按名称型资源</param>
        public void RemoveResource(ResourceName resource)
        {
            base.RemoveResource(resource);
        }
	}
}
