/*
 * Models an abstract kind of resource that owns a collection of Resource objects and links to a
 * parent resource type. It holds an id, a trimmed name, a description, a tag and a fixed array of
 * right descriptions, and it treats the type as valid only when the name is set. Resources can be
 * fetched by index or found by walking each resource's Parent chain and comparing each level with
 * parallel lists of ids and names. AddResource first removes the first entry that Equals2 reports
 * equal, so adding a resource again replaces the earlier entry.
 */
using System;
using System.Collections.Generic;
using Chris.Util;

namespace QuaroTec.NOP.UM
{
    /// <summary>
    /// 表示一种访问资源的类型
    /// </summary>
    public abstract class ResourceType
    {
        // 访问资源的类型
        private int id;
        /// <summary>
        /// 获取或设置资源的类型
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        // 名称
        private String name;
        /// <summary>
        /// 获取或设置名称，可能被用于显示
        /// </summary>
        public String Name
        {
            get { return name; }
            // Surrounding whitespace is trimmed, and a blank value is stored as null, so "  Doc "
            // becomes "Doc" and "   " becomes null, which makes IsValid return false.
            set { name = value == null ? null : (value.Trim().Length > 0 ? value.Trim() : null); }
        }

        // 描述
        private String description;
        /// <summary>
        /// 获取或设置描述，可能被用于显示
        /// </summary>
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Always holds 32 slots, all null at first; the getter hands out this same array with no
        /// setter, so callers fill entries in place.
        /// </summary>
        private String[] rightDescription = new string[32];
        public String[] RightDescription { get { return rightDescription; } }

        // 父类型资源
        private ResourceType parent;
        /// <summary>
        /// 获取或设置父类型资源
        /// </summary>
        public ResourceType Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        // 自定义域
        private Object tag;
        /// <summary>
        /// 获取或设置自定义域，可以为资源的某些自定义的属性或操作。
        /// </summary>
        public Object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        protected ResourceType() { }

        protected ResourceType(int id)
        {
            this.ID = id;
        }

        /// <summary>
        /// Name goes through the property setter, so the trimming and blank-to-null rule applies
        /// here as well.
        /// </summary>
        protected ResourceType(int id, String name, String description)
            : this(id)
        {
            this.Name = name;
            this.Description = description;
        }

        /// <summary>
        /// 检查该对象是否合法
        /// </summary>
        /// <returns>是否合法</returns>
        public virtual bool IsValid()
        {
            // Virtual so subclasses can add their own checks; AddResource does not call it, only
            // Resource.IsValid.
            return name != null;
        }

        // 资源集合
        private Manager<Resource> resources = new Manager<Resource>();
        /// <summary>
        /// 获取资源集合
        /// </summary>
        public Manager<Resource> Resources { get { return resources; } }

        /// <summary>
        /// 获取资源的数量
        /// </summary>
        /// <returns>资源的数量</returns>
        public int GetResourceCount()
        {
            return this.resources.Count;
        }

        /// <summary>
        /// 根据索引号取得对应的资源
        /// </summary>
        /// <param name="index">索引号</param>
        /// <returns>资源</returns>
        public Resource GetResourceByIndex(int index)
        {
            // Returns null instead of throwing when the index is negative or past the end.
            if (0 <= index && index < this.resources.Count)
                return this.resources[index];

            return null;
        }

        /// <summary>
        /// 根据父类型资源ID和父类型资源名称找出对应的资源
        /// </summary>
        /// <param name="parentResourceIDs">父类型资源ID列表</param>
        /// <param name="parentResourceNames">父类型资源名称列表</param>
        /// <returns>如果找到了返回这个资源对象，否则返回null</returns>
        public Resource GetResourceByIDAndNames(List<int> parentResourceIDs, List<String> parentResourceNames)
        {
            // For each resource, level j of its Parent chain is compared with entry j of the
            // lists: a ResourceID must equal a positive parentResourceIDs[j], and a ResourceName
            // must equal a non-null parentResourceNames[j]. For example, ids [5, 0] and names
            // [null, "A"] match a ResourceID 5 whose parent is a ResourceName "A".
            foreach (Resource resource in resources)
            {
                Resource parentResource = resource;
                int j = 0;
                bool result = false;

                // The loop length follows the id list only; a chain that ends early leaves j short
                // and fails, and levels above the list length are never checked.
                while (parentResource != null && j < parentResourceIDs.Count)
                {
                    result = false;
                    if (parentResource is ResourceID && parentResourceIDs.Count > j && parentResourceIDs[j] > 0
                        && parentResourceIDs[j] == ((ResourceID)parentResource).ID)
                    {
                        result = true;
                    }
                    else if (parentResource is ResourceName && parentResourceNames.Count > j && parentResourceNames[j] != null
                        && parentResourceNames[j] == parentResource.Name)
                    {
                        result = true;
                    }
                    else
                    {
                        // Any other resource kind, or a mismatch at this level, rejects this
                        // resource.
                        break;
                    }
                    parentResource = parentResource.Parent;
                    j++;
                }

                // Both lists must have exactly the matched length, so lists of different lengths
                // never match, and empty lists leave result false and return null.
                if (result && j == parentResourceIDs.Count && j == parentResourceNames.Count)
                {
                    return resource;
                }
            }
            return null;
        }

        /// <summary>
        /// 清除资源
        /// </summary>
        public virtual void ClearResource()
        {
            this.resources.Clear();
        }

        /// <summary>
        /// 向资源集合中增加一个资源
        /// </summary>
        /// <param name="resource">要增加的资源</param>
        /// <returns>操作是否成功</returns>
        public virtual bool AddResource(Resource resource)
        {
            if (resource != null && resource.IsValid())
            {
                // Removing first keeps one entry per Equals2-equal resource when resources come in
                // through this method, and moves a re-added resource to the end.
                RemoveResource(resource);
                this.resources.Add(resource);

                return true;
            }

            // A null resource or one that fails IsValid leaves the collection untouched.
            return false;
        }

        /// <summary>
        /// 从资源集合中删除一个资源
        /// </summary>
        /// <param name="resource">要删除的资源</param>
        /// <returns>操作是否成功</returns>
        public virtual bool RemoveResource(Resource resource)
        {
            foreach (Resource tmpResource in resources)
            {
                if (tmpResource.Equals2(resource))
                {
                    // The method returns straight after Remove, so the enumeration never goes on
                    // over the changed collection, and only the first equal entry is removed.
                    resources.Remove(tmpResource);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 转换至字符串
        /// </summary>
        /// <returns>字符串</returns>
        public override String ToString()
        {
            // A name of "Doc" with description "files" gives "Doc(files)", with no description it
            // gives "Doc", and with no name it gives the description alone, which may be null.
            return this.name == null ? description : this.name + (this.description == null ? "" : "(" + this.description + ")");
        }
    }
}
