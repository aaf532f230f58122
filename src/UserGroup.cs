/*
 * Models user groups and roles as a graph through which permissions are inherited: a group draws
 * on its parent groups, its roles and its own permissions, and a role on its nested roles and its
 * own permissions. Both classes answer two queries by depth-first walks: collect every reachable
 * Permission, or stop at the first Permission that accepts a right, resource type and resource
 * identity description. Each public query borrows a List<Object> from a shared singleton pool,
 * threads it through the recursion as the record of visited groups and roles, and returns it
 * afterwards, so cycles and shared ancestors are visited once.
 */
using System;
using System.Collections.Generic;

using Chris.Util;



namespace QuaroTec.NOP.UM
{
    public class UserGroup : IKeyContainer<int>, IIdentityContainer<String>, ICopyable<UserGroup>
    {
        #region Fields
        int id;
        String name;
        String description;
        /// <summary>
        /// Groups this one inherits from; both graph queries walk them before roles and own
        /// permissions.
        /// </summary>
        KeyIntIdentityStringManager<UserGroup> parents = new KeyIntIdentityStringManager<UserGroup>();
        KeyIntIdentityStringManager<Role> ownRoles = new KeyIntIdentityStringManager<Role>();
        Manager<Permission> ownPermissions = new Manager<Permission>();
        Object tag;
        #endregion
        #region Public constructor functions

        /**
         * 进行任何Manager对用户组的操作之前，用户组对象都应该至少用该构造函数创建。
         */
        public UserGroup()
        {

        }

        /**
         * 进行任何Manager对用户组的操作之前，用户组对象都应该至少用该构造函数创建。
         */
        public UserGroup(int id, String name)
            : this(id, name, null)
        {

        }

        /**
         * 进行任何Manager对用户组的操作之前，用户组对象都应该至少用该构造函数创建。
         */
        public UserGroup(int id, String name, String description)
        {
            this.ID = id;
            this.Name = name;
            this.Description = description;
        }
        #endregion

        #region Public properties
        /**
         * 用户组id，大于0且已存在的该id的对象不存在，用户组对象才可以被Manager所操作。
         */
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /**
         * 用户组名，不为null且已存在的该名称的不等于该对象的对象必须不存在，用户组对象才可以被Manager所操作。
         */
        public String Name
        {
            get { return name; }
            // Same trimming as ResourceName: null or blank input stores null, and any other input
            // is stored trimmed, which is what IsValid checks.
            set { name = value == null ? null : value.Trim().Length > 0 ? value.Trim() : null; }
        }

        /**
         * 用户组描述，默认为null。
         */
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        /**
         * 指向本用户组的上级用户组的有序管理器。
         */
        public KeyIntIdentityStringManager<UserGroup> Parents
        {
            get { return this.parents; }
        }

        /**
         * 本用户组所拥有的角色的有序管理器。
         */
        public KeyIntIdentityStringManager<Role> OwnRoles
        {
            get { return this.ownRoles; }
        }

        /**
         * 本用户组所拥有的权限的管理器。
         */
        public Manager<Permission> OwnPermissions
        {
            get { return this.ownPermissions; }
        }

        /**
         * 用于其他用途的数据，默认为null。
         */
        public Object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
        #endregion



        #region Public functions
        public bool IsValid()
        {
            // Validity rests on the name alone; a whitespace-only name was already turned into
            // null by the setter, so it fails here.
            return this.name != null;
        }
        #endregion


        #region IKeyContainer interface implementation
        public int Key
        {
            // Key and Identity expose ID and Name under the container interfaces, so setting Key
            // changes ID.
            get { return ID; }
            set { ID = value; }
        }
        #endregion

        #region IIdentityContainer interface implementation
        public String Identity
        {
            get { return Name; }
        }
        #endregion

        #region ICopyable interface implementation
        public bool Copy(UserGroup other)
        {
            // Overwrites ID, name and description and replaces all three collections with the
            // other group's entries; Tag is left untouched. A null argument changes nothing and
            // returns false.
            if (other != null)
            {
                ID = other.ID;
                Name = other.Name;
                Description = other.Description;

                Parents.Clear();
                Parents.AddRange(other.Parents);
                OwnRoles.Clear();
                OwnRoles.AddRange(other.OwnRoles);
                OwnPermissions.Clear();
                OwnPermissions.AddRange(other.OwnPermissions);

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        public ICollection<Permission> GetAllPermission()
        {
            List<Object> verifiedList = Singleton<Pool<List<Object>>>.GetInstance().Get();
            // The list is cleared first because lists go back into the pool still holding the
            // previous walk's entries.
            verifiedList.Clear();
            // The dictionary serves as a set: each reachable permission is stored once as a key
            // with a dummy value 0, however many paths reach it.
            Dictionary<Permission, int> permissionMap = new Dictionary<Permission, int>();
            GetAllPermission(permissionMap, verifiedList);
            Singleton<Pool<List<Object>>>.GetInstance().Put(verifiedList);

            // Returns the key collection of the dictionary created above for this call.
            return permissionMap.Keys;
        }

        public bool VerifyPermission(int right, int resourceType, int resourceID)
        {
            // Builds the same leading string as Resource.GetResourceIdentityDescriptionID, e.g. 7
            // becomes Prefix.ID + "7"; matching it is left to Permission.
            return VerifyPermissionWithResourceIdentityDescription(right, resourceType, ResourceIdentityDescriptionHelper.Prefix.ID + resourceID.ToString());
        }

        public bool VerifyPermission(int right, int resourceType, String resourceName)
        {
            return VerifyPermissionWithResourceIdentityDescription(right, resourceType, ResourceIdentityDescriptionHelper.Prefix.Name + resourceName);
        }

        /// <summary>
        /// Public entry for the recursive check; it returns true on the first match found, or false
        /// if no reachable permission matches.
        /// </summary>
        public bool VerifyPermissionWithResourceIdentityDescription(int right, int resourceType, String resourceIdentityDescription)
        {
            List<Object> verifiedList;

            verifiedList = Singleton<Pool<List<Object>>>.GetInstance().Get();
            verifiedList.Clear();
            bool result = VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription, verifiedList);
            Singleton<Pool<List<Object>>>.GetInstance().Put(verifiedList);

            return result;
        }

        public override String ToString()
        {
            return name == null ? description : name + (description == null ? "" : "(" + description + ")");
        }

        public String GetNameDescription()
        {
            // Prefers the description; e.g. name "admins" with description "  " returns "admins".
            return description == null || description.Trim().Length <= 0 ? name : description;
        }


        //验证该对象，并加到permissionMap中;
        // 其中，持有已经没必要验证的对象的引用的对象， 加到verifiedList中;
        // 返回: permissionMap.
        internal Dictionary<Permission, int> GetAllPermission(Dictionary<Permission, int> permissionMap, List<Object> verifiedList)
        {
            // Marking this group before recursing is what stops cycles: if a parent lists this
            // group again, the Contains check skips it. Contains scans the list, so each check
            // costs more as the number of visited nodes grows.
            verifiedList.Add(this);

            foreach (UserGroup parent in parents)
            {
                if (!verifiedList.Contains(parent))
                {
                    // Recursion order is parents, then roles, then own permissions; since all
                    // results go into one map, the order does not change the final set.
                    parent.GetAllPermission(permissionMap, verifiedList);
                }
            }

            foreach (Role ownRole in ownRoles)
            {
                if (!verifiedList.Contains(ownRole))
                {
                    ownRole.GetAllPermission(permissionMap, verifiedList);
                }
            }

            foreach (Permission permission in ownPermissions)
            {
                // Assigning by index rather than Add lets a permission reached twice overwrite its
                // entry instead of throwing.
                permissionMap[permission] = 0;
            }

            return permissionMap;
        }


        //验证该对象
        //如果找到了与 resourceIdentityDescription 匹配的资源的描述，
        //那么返回真。
        //否则，整个匹配结果返回假;
        internal bool VerifyPermissionWithResourceIdentityDescription(int right, int resourceType, String resourceIdentityDescription, List<Object> verifiedList)
        {
            // Shares the visited list with the roles it calls into, so a role reached through two
            // groups is checked only once per query.
            verifiedList.Add(this);

            foreach (UserGroup parent in parents)
            {
                // Short-circuits: the first parent that reaches a matching permission ends the
                // whole walk with true, so later parents, roles and own permissions are not
                // examined.
                if (!verifiedList.Contains(parent) && parent.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription, verifiedList))
                {
                    return true;
                }
            }

            foreach (Role ownRole in ownRoles)
            {
                if (!verifiedList.Contains(ownRole) && ownRole.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription, verifiedList))
                {
                    return true;
                }
            }

            foreach (Permission ownPermission in ownPermissions)
            {
                // Own permissions are tested last and are not recorded in the visited list.
                if (ownPermission.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription))
                {
                    return true;
                }
            }

            // False only after every unvisited parent, every unvisited role and every own
            // permission has been tried.
            return false;
        }
    }


    /// <summary>
    /// Like UserGroup but without parents: a role inherits only from the roles it lists in OwnRoles
    /// plus its own permissions, and Copy and both graph queries follow that smaller shape.
    /// </summary>
    public class Role : IKeyContainer<int>, IIdentityContainer<String>, ICopyable<Role>
    {
        #region Fields
        int id;
        String name;
        String description;
        /// <summary>
        /// Nested roles; they are walked before own permissions, and a role that lists itself or an
        /// ancestor is skipped through the visited list.
        /// </summary>
        KeyIntIdentityStringManager<Role> ownRoles = new KeyIntIdentityStringManager<Role>();
        Manager<Permission> ownPermissions = new Manager<Permission>();
        Object tag;
        #endregion
        #region Public constructor functions

        /**
         * 进行任何Manager对角色的操作之前，角色对象都应该至少用该构造函数创建。
         */
        public Role()
        {

        }

        /**
         * 进行任何Manager对角色的操作之前，角色对象都应该至少用该构造函数创建。
         */
        public Role(int id, String name)
            : this(id, name, null)
        {

        }

        /**
         * 进行任何Manager对角色的操作之前，角色对象都应该至少用该构造函数创建。
         */
        public Role(int id, String name, String description)
        {
            this.ID = id;
            this.Name = name;
            this.Description = description;
        }
        #endregion

        #region Public properties
        /**
         * 角色id，大于0且已存在的该id的对象不存在，角色对象才可以被Manager所操作。
         */
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /**
         * 角色名，不为null且已存在的该名称的不等于该对象的对象必须不存在，角色对象才可以被Manager所操作。
         */
        public String Name
        {
            get { return name; }
            set { name = value == null ? null : value.Trim().Length > 0 ? value.Trim() : null; }
        }

        /**
         * 角色描述，默认为null。
         */
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        /**
         * 本角色所拥有的角色的有序管理器。
         */
        public KeyIntIdentityStringManager<Role> OwnRoles
        {
            get { return this.ownRoles; }
        }

        /**
         * 本角色所拥有的权限的管理器。
         */
        public Manager<Permission> OwnPermissions
        {
            get { return this.ownPermissions; }
        }

        /**
         * 用于其他用途的数据，默认为null。
         */
        public Object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
        #endregion



        #region Public functions
        public bool IsValid()
        {
            return this.name != null;
        }
        #endregion


        #region IKeyContainer interface implementation
        public int Key
        {
            get { return ID; }
            set { ID = value; }
        }
        #endregion

        #region IIdentityContainer interface implementation
        public String Identity
        {
            get { return Name; }
        }
        #endregion

        #region ICopyable interface implementation
        /// <summary>
        /// Same as UserGroup.Copy minus parents: ID, name, description and both collections are
        /// replaced, Tag is kept, and null returns false.
        /// </summary>
        public bool Copy(Role other)
        {
            if (other != null)
            {
                ID = other.ID;
                Name = other.Name;
                Description = other.Description;

                OwnRoles.Clear();
                OwnRoles.AddRange(other.OwnRoles);
                OwnPermissions.Clear();
                OwnPermissions.AddRange(other.OwnPermissions);

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        public ICollection<Permission> GetAllPermission()
        {
            List<Object> verifiedList = Singleton<Pool<List<Object>>>.GetInstance().Get();
            verifiedList.Clear();
            Dictionary<Permission, int> permissionMap = new Dictionary<Permission, int>();
            GetAllPermission(permissionMap, verifiedList);
            Singleton<Pool<List<Object>>>.GetInstance().Put(verifiedList);

            return permissionMap.Keys;
        }

        public bool VerifyPermission(int right, int resourceType, int resourceID)
        {
            // Builds the string exactly as UserGroup.VerifyPermission does, so both accept the
            // same inputs.
            return VerifyPermissionWithResourceIdentityDescription(right, resourceType, ResourceIdentityDescriptionHelper.Prefix.ID + resourceID.ToString());
        }

        public bool VerifyPermission(int right, int resourceType, String resourceName)
        {
            return VerifyPermissionWithResourceIdentityDescription(right, resourceType, ResourceIdentityDescriptionHelper.Prefix.Name + resourceName);
        }

        public bool VerifyPermissionWithResourceIdentityDescription(int right, int resourceType, String resourceIdentityDescription)
        {
            List<Object> verifiedList;

            verifiedList = Singleton<Pool<List<Object>>>.GetInstance().Get();
            verifiedList.Clear();
            bool result = VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription, verifiedList);
            Singleton<Pool<List<Object>>>.GetInstance().Put(verifiedList);

            return result;
        }

        public override String ToString()
        {
            return name == null ? description : name + (description == null ? "" : "(" + description + ")");
        }

        public String GetNameDescription()
        {
            return description == null || description.Trim().Length <= 0 ? name : description;
        }


        //验证该对象，并加到permissionMap中;
        // 其中，持有已经没必要验证的对象的引用的对象， 加到verifiedList中;
        // 返回: permissionMap.
        internal Dictionary<Permission, int> GetAllPermission(Dictionary<Permission, int> permissionMap, List<Object> verifiedList)
        {
            // This overload is also what a UserGroup calls with its own visited list, so in a
            // group query groups and roles share one visited record. Marking this role first stops
            // role cycles.
            verifiedList.Add(this);

            foreach (Role ownRole in ownRoles)
            {
                if (!verifiedList.Contains(ownRole))
                {
                    ownRole.GetAllPermission(permissionMap, verifiedList);
                }
            }

            foreach (Permission permission in ownPermissions)
            {
                // Index assignment again merges duplicates reached through different nested roles.
                permissionMap[permission] = 0;
            }

            return permissionMap;
        }


        //验证该对象
        //如果找到了与 resourceIdentityDescription 匹配的资源的描述，
        //那么返回真。
        //否则，整个匹配结果返回假;
        internal bool VerifyPermissionWithResourceIdentityDescription(int right, int resourceType, String resourceIdentityDescription, List<Object> verifiedList)
        {
            // Reached either from a role's public overload or from a group's walk; the visited
            // list passed in decides which roles are already skipped.
            verifiedList.Add(this);

            foreach (Role ownRole in ownRoles)
            {
                // Nested roles are tried depth-first before own permissions, and the first true
                // ends the walk.
                if (!verifiedList.Contains(ownRole) && ownRole.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription, verifiedList))
                {
                    return true;
                }
            }

            foreach (Permission ownPermission in ownPermissions)
            {
                if (ownPermission.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription))
                {
                    return true;
                }
            }

            // False once no unvisited nested role and no own permission has matched.
            return false;
        }
    }
}
