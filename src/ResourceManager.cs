/*
 * Keeps one process-wide registry of resource types in three structures that must stay in step: an
 * insertion-ordered list, a map by ID and a map by name. Adding first removes any registered type
 * that is the same instance or has the same ID, then appends and indexes the new one. Removing by
 * ID or by name looks up an instance and passes it to the instance overload, which clears it from
 * all three.
 */
namespace QuaroTec.NOP.UM
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// 资源管理器
    /// </summary>
    public class ResourceManager
    {
        ///<summary>
        /// 获取单例实例
        /// </summary>
        public static ResourceManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The static field initializer creates this before the class is first used, so GetInstance
        /// can return it even though it is declared below.
        /// </summary>
        private static ResourceManager instance = new ResourceManager();

        /// <summary>
        /// 资源类型列表
        /// </summary>
        private List<ResourceType> resourceTypes = new List<ResourceType>();

        /// <summary>
        /// 标识与资源类型的对应表
        /// </summary>
        private Dictionary<int, ResourceType> idResourceTypeMap = new Dictionary<int, ResourceType>();

        /// <summary>
        /// 名称与资源类型的对应表
        /// </summary>
        private Dictionary<string, ResourceType> nameResourceTypeMap = new Dictionary<string, ResourceType>();

        /// <summary>
        /// 获取所有资源类型
        /// </summary>
        public ReadOnlyCollection<ResourceType> ResourceTypes
        {
            get
            {
                // AsReadOnly wraps the live list, so the view reflects later adds and removes.
                return resourceTypes.AsReadOnly();
            }
        }

        /// <summary>
        /// 获取资源类型数目
        /// </summary>
        /// <returns></returns>
        public int GetResourceTypeCount()
        {
            return resourceTypes.Count;
        }

        /// <summary>
        /// 根据索引获取资源类型
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ResourceType GetResourceTypeByIndex(int index)
        {
            // An index out of range yields null instead of throwing; indexes shift after a
            // removal, and a re-added type moves to the end.
            if (0 <= index && index < resourceTypes.Count)
            {
                return resourceTypes[index];
            }
            return null;
        }

        /// <summary>
        /// 根据标识获取资源类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ResourceType GetResourceTypeByID(int id)
        {
            if (idResourceTypeMap.ContainsKey(id))
            {
                return idResourceTypeMap[id];
            }
            return null;
        }

        /// <summary>
        /// 根据名称获取资源类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ResourceType GetResourceTypeByName(string name)
        {
            if (name != null && nameResourceTypeMap.ContainsKey(name))
            {
                return nameResourceTypeMap[name];
            }
            return null;
        }

        /// <summary>
        /// 清空资源类型
        /// </summary>
        public void ClearResourceType()
        {
            resourceTypes.Clear();
            idResourceTypeMap.Clear();
            nameResourceTypeMap.Clear();
        }

        /// <summary>
        /// 添加资源类型
        /// </summary>
        /// <param name="resourceType"></param>
        public bool AddResourceType(ResourceType resourceType)
        {
            if (resourceType != null && resourceType.IsValid())
            {
                // Removing first keeps the list free of duplicates when the same instance, or
                // another type with the same ID, is added again. A type with the same name but a
                // different ID stays in the list and the ID map, while the name map now points to
                // the new one.
                RemoveResourceType(resourceType);
                resourceTypes.Add(resourceType);
                idResourceTypeMap[resourceType.ID] = resourceType;
                nameResourceTypeMap[resourceType.Name] = resourceType;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 移除资源类型
        /// </summary>
        /// <param name="resourceType"></param>
        public void RemoveResourceType(ResourceType resourceType)
        {
            if (resourceType != null && resourceType.IsValid())
            {
                if (resourceTypes.Contains(resourceType))
                {
                    resourceTypes.Remove(resourceType);
                    idResourceTypeMap.Remove(resourceType.ID);
                    // The name entry is removed only if it still points to this instance, so
                    // removing an older type whose name a later type took leaves the later one
                    // findable by name.
                    if (nameResourceTypeMap.ContainsKey(resourceType.Name) && nameResourceTypeMap[resourceType.Name] == resourceType)
                    {
                        nameResourceTypeMap.Remove(resourceType.Name);
                    }
                }
                else
                {
                    // An instance that is not in the list stands for its ID, so whichever
                    // registered type has that ID is removed.
                    RemoveResourceType(resourceType.ID);
                }
            }
        }

        /// <summary>
        /// 移除资源类型
        /// </summary>
        /// <param name="id"></param>
        public void RemoveResourceType(int id)
        {
            if (idResourceTypeMap.ContainsKey(id))
            {
                RemoveResourceType(idResourceTypeMap[id]);
            }
        }

        /// <summary>
        /// 移除资源类型
        /// </summary>
        /// <param name="name"></param>
        public void RemoveResourceType(string name)
        {
            // There is no null check here, so a null name reaches Dictionary.ContainsKey, which
            // throws ArgumentNullException.
            if (nameResourceTypeMap.ContainsKey(name))
            {
                RemoveResourceType(nameResourceTypeMap[name]);
            }
        }
    }
}
