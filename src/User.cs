/*
 * Represents a user who holds an id, a trimmed name, a DES-encoded password, a description, group
 * memberships, directly held roles and directly held permissions. Permission queries first check
 * the user's groups, then its roles, then its own permissions. The public entry points borrow a
 * List<Object> from a pooled singleton, clear it, pass it into the internal overloads as the list
 * of groups and roles to skip, and return it to the pool afterwards. The Key and Identity members
 * expose the id and the name through the container interfaces, and Copy overwrites this user with
 * another user's data.
 */
using System;
using System.Collections.Generic;
using Chris.Util;

namespace QuaroTec.NOP.UM
{
    /// <summary>
    /// 表示一个用户
    /// </summary>
    public class User : IKeyContainer<int>, IIdentityContainer<String>, ICopyable<User>
    {
        // 用户ID
        private int id;
        /// <summary>
        /// 获取或设置用户ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        // 用户名
        private String name;
        /// <summary>
        /// 获取或设置用户名
        /// </summary>
        public String Name
        {
            get { return name; }
            // Same rule as elsewhere: trimmed, and blank becomes null, which makes IsValid false.
            set { name = value == null ? null : (value.Trim().Length > 0 ? value.Trim() : null); }
        }

        // 加密后的口令
        private String encodedPassword;
        /// <summary>
        /// 设置口令
        /// </summary>
        public String Password
        {
            // Write-only: the plain text is encoded at once and only the encoded form is kept, so
            // callers can read it back only through EncodedPassword.
            set
            {
                if (value != null)
                    encodedPassword = DES.Encode(value);
                else
                    encodedPassword = null;
            }
        }
        /// <summary>
        /// 取得或设置已经加密过的口令
        /// </summary>
        public String EncodedPassword
        {
            get { return encodedPassword; }
            set { encodedPassword = value; }
        }

        // 描述
        private String description;
        /// <summary>
        /// 取得或设置描述
        /// </summary>
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        // 所隶属的用户组集合
        private KeyIntIdentityStringManager<UserGroup> belongUserGroups = new KeyIntIdentityStringManager<UserGroup>();
        /// <summary>
        /// 获取用户所隶属的用户组集合
        /// </summary>
        public KeyIntIdentityStringManager<UserGroup> BelongUserGroups { get { return belongUserGroups; } }

        // 自身拥有的角色集合
        private KeyIntIdentityStringManager<Role> ownRoles = new KeyIntIdentityStringManager<Role>();
        /// <summary>
        /// 获取用户自身拥有的角色集合
        /// </summary>
        public KeyIntIdentityStringManager<Role> OwnRoles { get { return ownRoles; } }

        // 自身拥有的权限集合
        private Manager<Permission> ownPermissions = new Manager<Permission>();
        /// <summary>
        /// Permissions granted to this user directly, checked last by both permission queries.
        /// </summary>
        public Manager<Permission> OwnPermissions { get { return ownPermissions; } }

        // 自定义域
        private object tag;
        /// <summary>
        /// 获取或设置用户自定义域，可以为用户的某些自定义的属性或操作。
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// 检查该对象是否合法
        /// </summary>
        /// <returns>是否合法</returns>
        public bool IsValid()
        {
            return name != null;
        }

        /// <summary>
        /// 简对象
        /// </summary>
        public User() { }

        /// <summary>
        /// 用一个ID和名称初始化一个用户
        /// </summary>
        /// <param name="id">用户ID</param>
        /// <param name="name">用户名</param>
        public User(int id, String name) : this(id, name, null, null) { }

        /// <summary>
        /// 用一个ID、名称和描述初始化一个用户
        /// </summary>
        /// <param name="id">用户ID</param>
        /// <param name="name">用户名</param>
        /// <param name="description">描述</param>
        public User(int id, String name, String description) : this(id, name, null, description) { }

        /// <summary>
        /// 用ID、名称、口令和描述初始化一个用户
        /// </summary>
        /// <param name="id">用户ID</param>
        /// <param name="name">用户名</param>
        /// <param name="password">口令</param>
        /// <param name="description">描述</param>
        public User(int id, String name, String password, String description)
        {
            this.ID = id;
            this.Name = name;
            // Going through the Password setter encodes the value, and a null password leaves
            // encodedPassword null.
            this.Password = password;
            this.Description = description;
        }

        #region @@ the implement of IKeyContainer<Int32> @@

        /// <summary>
        /// Key maps straight onto ID, and Identity is a read-only view of the trimmed Name.
        /// </summary>
        public int Key
        {
            get { return ID; }
            set { ID = value; }
        }

        #endregion

        #region @@ the implement of IIdentityContainer<String> @@

        public String Identity
        {
            get { return Name; }
        }

        #endregion

        #region @@ the implement of ICopyable<User> @@

        public bool Copy(User other)
        {
            if (other != null)
            {
                this.ID = other.ID;
                this.Name = other.Name;
                // The encoded form is copied as it is; assigning through Password would encode the
                // value a second time.
                this.EncodedPassword = other.EncodedPassword;
                this.Description = other.Description;

                // Each collection is cleared before it is refilled, so no earlier membership
                // survives, and Tag is left unchanged.
                this.BelongUserGroups.Clear();
                this.BelongUserGroups.AddRange(other.BelongUserGroups);

                this.OwnRoles.Clear();
                this.OwnRoles.AddRange(other.OwnRoles);

                this.OwnPermissions.Clear();
                this.OwnPermissions.AddRange(other.OwnPermissions);

                return true;
            }

            return false;
        }

        #endregion


        /// <summary>
        /// 获取用户所拥有的所有的权限组成的集合。
        /// </summary>
        /// <returns>用户所拥有的所有的权限组成的集合</returns>
        public ICollection<Permission> GetAllPermission()
        {
            // The pooled list may still hold items from an earlier use, so it is cleared before
            // the traversal and put back before returning.
            List<Object> verifiedList = Singleton<Pool<List<Object>>>.GetInstance().Get();
            verifiedList.Clear();

            // The dictionary serves as a set, with a placeholder value of 0, so a permission
            // reached through several groups or roles appears once among the returned keys.
            Dictionary<Permission, int> permMap = new Dictionary<Permission, int>();
            this.GetAllPermission(permMap, verifiedList);

            Singleton<Pool<List<Object>>>.GetInstance().Put(verifiedList);
            return permMap.Keys;
        }

        /// <summary>
        /// 验证口令。
        /// </summary>
        /// <param name="password">口令</param>
        /// <returns>检验是否通过</returns>
        public bool VerifyPassword(String password)
        {
            // A stored null password matches only a null input, and a stored value matches when
            // the input encodes to the same string.
            return (this.encodedPassword == null && password == null) ||
                (this.encodedPassword != null && this.encodedPassword.Equals(DES.Encode(password)));
        }

        /// <summary>
        /// 验证用户是否拥有对某个资源的某项权限。
        /// <param name="right">要进行验证的权限</param>
        /// <param name="resourceType">资源类型ID</param>
        /// <param name="resourceIdentitys">要验证资源标识</param>
        /// <returns>验证的结果，是否包含</returns>
        /// </summary>
        public bool VerifyPermission(int right, int resourceType, params Object[] resourceIdentitys)
        {
            // The identity values are first turned into a single description string by the helper,
            // and the check then runs on that string.
            return VerifyPermissionWithResourceIdentityDescription(right, resourceType, ResourceIdentityDescriptionHelper.GetResourceIdentityDescription(resourceIdentitys));
        }

        /// <summary>
        /// 验证用户是否拥有对某个资源的某项权限。
        /// <param name="right">要进行验证的权限</param>
        /// <param name="resourceType">资源类型ID</param>
        /// <param name="resourceIdentityDescription">资源标识的描述字符串</param>
        /// <returns>验证的结果，是否包含</returns>
        /// </summary>
        public bool VerifyPermissionWithResourceIdentityDescription(int right, int resourceType, String resourceIdentityDescription)
        {
            List<Object> verifiedList = Singleton<Pool<List<Object>>>.GetInstance().Get();
            verifiedList.Clear();

            // The result is saved before the list goes back to the pool, so the pool gets the list
            // back on both the true and the false result.
            bool ret = this.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription, verifiedList);
            Singleton<Pool<List<Object>>>.GetInstance().Put(verifiedList);
            return ret;
        }

        /// <summary>
        /// 转换至字符串
        /// </summary>
        /// <returns>字符串</returns>
        public override String ToString()
        {
            return this.name == null ? description : this.name + (this.description == null ? "" : "(" + this.description + ")");
        }

        /// <summary>
        /// 获取用户的名称或描述
        /// </summary>
        /// <returns></returns>
        public String GetNameDescription()
        {
            // A description of "  " counts as blank, so the name is returned instead.
            return (this.description == null || this.description.Trim().Length <= 0) ? name : this.description;
        }

        /// <summary>
        /// Skips any group or role already in verifiedList and lets it add its permissions to the
        /// same map; this method only reads verifiedList and never adds to it.
        /// </summary>
        internal Dictionary<Permission, int> GetAllPermission(Dictionary<Permission, int> permissionMap, List<Object> verifiedList)
        {
            foreach (UserGroup userGroup in this.belongUserGroups)
            {
                if (!verifiedList.Contains(userGroup))
                {
                    userGroup.GetAllPermission(permissionMap, verifiedList);
                }
            }

            foreach (Role role in this.ownRoles)
            {
                if (!verifiedList.Contains(role))
                {
                    role.GetAllPermission(permissionMap, verifiedList);
                }
            }

            foreach (Permission perm in this.ownPermissions)
            {
                // Assigning through the indexer overwrites instead of throwing when the permission
                // is already present.
                permissionMap[perm] = 0;
            }

            return permissionMap;
        }

        /// <summary>
        /// Stops at the first match, checking groups first, then roles, then own permissions.
        /// Groups and roles are called through their three-argument overload, so verifiedList only
        /// decides which of this user's own groups and roles are skipped.
        /// </summary>
        internal bool VerifyPermissionWithResourceIdentityDescription(int right, int resourceType, String resourceIdentityDescription,
            List<Object> verifiedList)
        {
            foreach (UserGroup userGroup in this.belongUserGroups)
            {
                if (verifiedList.Contains(userGroup) == false &&
                    userGroup.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription) == true)
                    return true;
            }

            foreach (Role role in this.ownRoles)
            {
                if (verifiedList.Contains(role) == false &&
                    role.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription) == true)
                    return true;
            }

            foreach (Permission perm in this.ownPermissions)
            {
                if (perm.VerifyPermissionWithResourceIdentityDescription(right, resourceType, resourceIdentityDescription) == true)
                    return true;
            }

            return false;
        }
    }
}
