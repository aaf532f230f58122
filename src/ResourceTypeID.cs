namespace QuaroTec.NOP.UM
{
    /// <summary>
    /// A resource type that accepts only ResourceID resources; other resource kinds are rejected by
    /// the overrides.
    /// </summary>
    public class ResourceTypeID : ResourceType
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public ResourceTypeID()
            : base()
        {
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="id"></param>
        public ResourceTypeID(int id)
            : base(id)
        {
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        public ResourceTypeID(int id, string name, string description)
            : base(id, name, description)
        {
        }

        /// <summary>
        /// 添加资源
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public override bool AddResource(Resource resource)
        {
            // The cast routes to the typed overload so the ResourceID check is applied once,
            // before the base add.
            if (resource != null && resource is ResourceID)
            {
                return AddResource((ResourceID)resource);
            }
            return false;
        }

        /// <summary>
        /// 添加资源
        /// </summary>
        /// <param name="resource"></param>
        public bool AddResource(ResourceID resource)
        {
            return base.AddResource(resource);
        }

        /// <summary>
        /// 移除资源
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public override bool RemoveResource(Resource resource)
        {
            // Reports true whenever the resource is a ResourceID, whether or not it was actually
            // held, because the base removal result is not passed on.
            if (resource is ResourceID)
            {
                RemoveResource((ResourceID)resource);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 移除资源
        /// </summary>
        /// <param name="resource"></param>
        public void RemoveResource(ResourceID resource)
        {
            base.RemoveResource(resource);
        }
    }
}
