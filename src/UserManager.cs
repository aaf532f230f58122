/*
 * Keeps an in-memory registry of users, user groups and roles, reached through one static shared
 * instance. Each kind is held in a list plus an ID dictionary and a name dictionary, and Add,
 * Remove and Clear keep the three in step. Removal raises a cancelable "removing" event before
 * touching the collections and a "removed" event afterwards. Adding first removes the same object,
 * or else the entry with the same ID. Hierarchy queries walk group Parents and role OwnRoles
 * recursively into shared list fields that the ID and name overloads and the composite queries
 * clear first; login and permission checks find the user and delegate to User.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuaroTec.NOP.UM
{
    public class UserManager
    {
        /// <summary>
        /// Separator for the comma-joined name lists parsed by GetUserNameDescriptionString and
        /// GetUserNameString; Split is called with no options, so empty tokens between adjacent
        /// commas are kept and passed through.
        /// </summary>
        private static char[] splitChar = new char[] { ',' };
        /// <summary>
        /// Created when the type is first used; GetInstance returns it, and the name-list helpers
        /// read users through it rather than through the current object.
        /// </summary>
        private static UserManager instance = new UserManager();

        /// <summary>
        /// Users in insertion order, which is the order GetUserByIndex and Users expose. idUserMap
        /// and nameUserMap index the same objects and stay in step only through AddUser, RemoveUser
        /// and ClearUser.
        /// </summary>
        private List<User> users = new List<User>();
        private Dictionary<int, User> idUserMap = new Dictionary<int, User>();
        private Dictionary<string, User> nameUserMap = new Dictionary<string, User>();
        /// <summary>
        /// Groups use the same list-plus-two-maps layout as users, maintained by AddUserGroup,
        /// RemoveUserGroup and ClearUserGroup.
        /// </summary>
        private List<UserGroup> userGroups = new List<UserGroup>();
        private Dictionary<int, UserGroup> idUserGroupMap = new Dictionary<int, UserGroup>();
        private Dictionary<string, UserGroup> nameUserGroupMap = new Dictionary<string, UserGroup>();
        /// <summary>
        /// Roles use the same layout again, maintained by AddRole, RemoveRole and ClearRole.
        /// </summary>
        private List<Role> roles = new List<Role>();
        private Dictionary<int, Role> idRoleMap = new Dictionary<int, Role>();
        private Dictionary<string, Role> nameRoleMap = new Dictionary<string, Role>();

        /// <summary>
        /// Event data for the cancelable "removing" notifications: a handler sets the inherited
        /// Cancel flag to veto. The removal methods pass the object being removed as
        /// ManagedObjectOld and null as ManagedObjectNew.
        /// </summary>
        public class ManagedObjectCancelEventArgs<T> : CancelEventArgs
        {
            private T managedObjectOld;
            private T managedObjectNew;
            public ManagedObjectCancelEventArgs()
            {

            }
            public ManagedObjectCancelEventArgs(T managedObjectOld, T managedObjectNew)
            {
                ManagedObjectOld = managedObjectOld;
                ManagedObjectNew = managedObjectNew;
            }
            public T ManagedObjectOld
            {
                get
                {
                    return managedObjectOld;
                }
                set
                {
                    managedObjectOld = value;
                }
            }
            public T ManagedObjectNew
            {
                get
                {
                    return managedObjectNew;
                }
                set
                {
                    managedObjectNew = value;
                }
            }
        }

        /// <summary>
        /// Same old/new pair without a Cancel flag, passed to the "removed" events once the object
        /// has left the list and both maps.
        /// </summary>
        public class ManagedObjectEventArgs<T> : EventArgs
        {
            private T managedObjectOld;
            private T managedObjectNew;
            public ManagedObjectEventArgs()
            {

            }
            public ManagedObjectEventArgs(T managedObjectOld, T managedObjectNew)
            {
                ManagedObjectOld = managedObjectOld;
                ManagedObjectNew = managedObjectNew;
            }
            public T ManagedObjectOld
            {
                get
                {
                    return managedObjectOld;
                }
                set
                {
                    managedObjectOld = value;
                }
            }
            public T ManagedObjectNew
            {
                get
                {
                    return managedObjectNew;
                }
                set
                {
                    managedObjectNew = value;
                }
            }
        }

        public delegate void ManagedObjectCancelEventHandler<T>(object sender, ManagedObjectCancelEventArgs<T> eventArgs);
        public delegate void ManagedObjectEventHandler<T>(object sender, ManagedObjectEventArgs<T> eventArgs);
        /// <summary>
        /// Raised by RemoveUser before anything changes; a handler that sets Cancel leaves the user
        /// in place, and UserRemoved is then not raised.
        /// </summary>
        public event ManagedObjectCancelEventHandler<User> UserRemoving;
        /// <summary>
        /// Raised after the user has been taken out of the list and the maps, so handlers already
        /// see the manager without it.
        /// </summary>
        public event ManagedObjectEventHandler<User> UserRemoved;
        public event ManagedObjectCancelEventHandler<UserGroup> UserGroupRemoving;
        public event ManagedObjectEventHandler<UserGroup> UserGroupRemoved;
        public event ManagedObjectCancelEventHandler<Role> RoleRemoving;
        public event ManagedObjectEventHandler<Role> RoleRemoved;
        /// <summary>
        /// Gates all six raise helpers below; while false, removals go ahead without notifying
        /// anyone, and no handler can cancel them.
        /// </summary>
        private bool enableEvent = true;

        /// <summary>
        /// Each helper checks for subscribers before invoking, because invoking an event field that
        /// has no handlers would throw NullReferenceException.
        /// </summary>
        private void onUserRemoving(ManagedObjectCancelEventArgs<User> eventArgs)
        {
            if (enableEvent && UserRemoving != null)
            {
                UserRemoving(this, eventArgs);
            }
        }
        private void onUserRemoved(ManagedObjectEventArgs<User> eventArgs)
        {
            if (enableEvent && UserRemoved != null)
            {
                UserRemoved(this, eventArgs);
            }
        }
        private void onUserGroupRemoving(ManagedObjectCancelEventArgs<UserGroup> eventArgs)
        {
            if (enableEvent && UserGroupRemoving != null)
            {
                UserGroupRemoving(this, eventArgs);
            }
        }
        private void onUserGroupRemoved(ManagedObjectEventArgs<UserGroup> eventArgs)
        {
            if (enableEvent && UserGroupRemoved != null)
            {
                UserGroupRemoved(this, eventArgs);
            }
        }
        private void onRoleRemoving(ManagedObjectCancelEventArgs<Role> eventArgs)
        {
            if (enableEvent && RoleRemoving != null)
            {
                RoleRemoving(this, eventArgs);
            }
        }
        private void onRoleRemoved(ManagedObjectEventArgs<Role> eventArgs)
        {
            if (enableEvent && RoleRemoved != null)
            {
                RoleRemoved(this, eventArgs);
            }
        }

        public static UserManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Read-only wrapper over the live list, so it reflects later adds and removes; enumerating
        /// it while the list is changed throws InvalidOperationException.
        /// </summary>
        public ReadOnlyCollection<User> Users
        {
            get
            {
                return users.AsReadOnly();
            }
        }
        public int GetUserCount()
        {
            return users.Count;
        }
        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public User GetUserByIndex(int index)
        {
            if (0 <= index && index < users.Count)
            {
                return users[index];
            }
            return null;
        }
        public User GetUserByID(int id)
        {
            if (idUserMap.ContainsKey(id))
            {
                return idUserMap[id];
            }
            return null;
        }
        /// <summary>
        /// A null name returns null here; the dictionary itself would throw on a null key.
        /// </summary>
        public User GetUserByName(string name)
        {
            if (null != name && nameUserMap.ContainsKey(name))
            {
                return nameUserMap[name];
            }
            return null;
        }
        /// <summary>
        /// Empties the list and both maps without raising UserRemoving or UserRemoved, so no
        /// handler can cancel or observe it.
        /// </summary>
        public void ClearUser()
        {
            users.Clear();
            idUserMap.Clear();
            nameUserMap.Clear();
        }
        /// <summary>
        /// A null or invalid user returns false and changes nothing. Otherwise RemoveUser drops the
        /// same object, or failing that whichever user holds the same ID, raising the removal
        /// events; then the user is appended and both map entries are overwritten. Example: with
        /// users [u1 (ID 1), u2 (ID 2), u3 (ID 3)], adding a new object with ID 2 gives [u1, u3,
        /// new], so u3 moves from index 2 to index 1.
        /// </summary>
        public bool AddUser(User user)
        {
            if (null != user && user.IsValid())
            {
                RemoveUser(user);
                users.Add(user);
                idUserMap[user.ID] = user;
                nameUserMap[user.Name] = user;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Null or invalid users are ignored and raise no events. When the object is not in the
        /// list, the call is forwarded by ID, so passing a different object that carries the same
        /// ID removes the stored user with that ID.
        /// </summary>
        public void RemoveUser(User user)
        {
            if (null != user && user.IsValid())
            {
                if (users.Contains(user))
                {
                    ManagedObjectCancelEventArgs<User> eventArgs = new ManagedObjectCancelEventArgs<User>(user, null);
                    onUserRemoving(eventArgs);
                    if (eventArgs.Cancel)
                    {
                        return;
                    }
                    // The maps are cleared by key after the list. If a different user had taken
                    // this ID, that user's ID entry is removed too; the Name entry goes only if it
                    // still points to this user.
                    users.Remove(user);
                    idUserMap.Remove(user.ID);
                    if (nameUserMap.ContainsKey(user.Name) && nameUserMap[user.Name] == user)
                    {
                        nameUserMap.Remove(user.Name);
                    }
                    onUserRemoved(new ManagedObjectEventArgs<User>(user, null));
                }
                else
                {
                    // RemoveUser(int) looks up the stored object and calls back into this
                    // overload, which then takes the list branch for that object.
                    RemoveUser(user.ID);
                }
            }
        }
        /// <summary>
        /// An unknown ID does nothing.
        /// </summary>
        public void RemoveUser(int id)
        {
            if (idUserMap.ContainsKey(id))
            {
                RemoveUser(idUserMap[id]);
            }
        }
        /// <summary>
        /// name must not be null: Dictionary.ContainsKey throws ArgumentNullException for a null
        /// key, unlike GetUserByName, which checks first.
        /// </summary>
        public void RemoveUser(string name)
        {
            if (nameUserMap.ContainsKey(name))
            {
                RemoveUser(nameUserMap[name]);
            }
        }
        /// <summary>
        /// Turns a comma-separated list of user names into their name descriptions, joined by
        /// commas with no spaces. Each token is trimmed and looked up by exact name on the shared
        /// instance, and unknown names pass through trimmed. Example: " x , y" where only x is a
        /// registered user yields x's GetNameDescription() followed by ",y". Null input returns
        /// null.
        /// </summary>
        public string GetUserNameDescriptionString(string userNameString)
        {
            if (null != userNameString)
            {
                string result = "";
                string[] userNames = userNameString.Split(splitChar);
                // Keeps a comma from being written before the first token.
                bool first = true;
                foreach (string userName in userNames)
                {
                    string userNameDesc = userName.Trim();
                    User user = GetInstance().GetUserByName(userName.Trim());
                    if (null != user)
                    {
                        userNameDesc = user.GetNameDescription();
                    }
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        result += ",";
                    }
                    result += userNameDesc;
                }
                return result;
            }
            return null;
        }
        /// <summary>
        /// Reverses GetUserNameDescriptionString. Each trimmed token is compared with
        /// GetNameDescription() of every user in list order; the first match is replaced by that
        /// user's Name, and unmatched tokens stay as trimmed. Null input returns null.
        /// </summary>
        public string GetUserNameString(string userNameDescriptionString)
        {
            if (null != userNameDescriptionString)
            {
                string result = "";
                string[] userNameDescriptions = userNameDescriptionString.Split(splitChar);
                bool first = true;
                // The count is read once from the shared instance, and every token then scans all
                // users linearly, so cost is tokens times users.
                int userCount = instance.GetUserCount();
                foreach (string userNameDescription in userNameDescriptions)
                {
                    string userName = userNameDescription.Trim();
                    for (int i = 0; i < userCount; ++i)
                    {
                        User user = instance.GetUserByIndex(i);
                        if (null != user && user.GetNameDescription() == userNameDescription.Trim())
                        {
                            userName = user.Name;
                            break;
                        }
                    }

                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        result += ",";
                    }
                    result += userName;
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Live read-only view over the group list, like Users.
        /// </summary>
        public ReadOnlyCollection<UserGroup> UserGroups
        {
            get
            {
                return userGroups.AsReadOnly();
            }
        }
        public int GetUserGroupCount()
        {
            return userGroups.Count;
        }
        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public UserGroup GetUserGroupByIndex(int index)
        {
            if (0 <= index && index < userGroups.Count)
            {
                return userGroups[index];
            }
            return null;
        }
        public UserGroup GetUserGroupByID(int id)
        {
            if (idUserGroupMap.ContainsKey(id))
            {
                return idUserGroupMap[id];
            }
            return null;
        }
        public UserGroup GetUserGroupByName(string name)
        {
            if (null != name && nameUserGroupMap.ContainsKey(name))
            {
                return nameUserGroupMap[name];
            }
            return null;
        }
        /// <summary>
        /// Clears groups without raising UserGroupRemoving or UserGroupRemoved.
        /// </summary>
        public void ClearUserGroup()
        {
            userGroups.Clear();
            idUserGroupMap.Clear();
            nameUserGroupMap.Clear();
        }
        /// <summary>
        /// Same replace-by-ID behaviour as AddUser: RemoveUserGroup first drops this object or the
        /// group holding its ID, then the group is appended and both maps are overwritten.
        /// </summary>
        public bool AddUserGroup(UserGroup userGroup)
        {
            if (null != userGroup && userGroup.IsValid())
            {
                RemoveUserGroup(userGroup);
                userGroups.Add(userGroup);
                idUserGroupMap[userGroup.ID] = userGroup;
                nameUserGroupMap[userGroup.Name] = userGroup;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same flow as RemoveUser(User): it raises a cancelable event, takes the group out of the
        /// list and maps, then raises the removed event. It falls back to the ID when this exact
        /// object is not in the list.
        /// </summary>
        public void RemoveUserGroup(UserGroup userGroup)
        {
            if (null != userGroup && userGroup.IsValid())
            {
                if (userGroups.Contains(userGroup))
                {
                    ManagedObjectCancelEventArgs<UserGroup> eventArgs = new ManagedObjectCancelEventArgs<UserGroup>(userGroup, null);
                    onUserGroupRemoving(eventArgs);
                    if (eventArgs.Cancel)
                    {
                        return;
                    }
                    userGroups.Remove(userGroup);
                    idUserGroupMap.Remove(userGroup.ID);
                    if (nameUserGroupMap.ContainsKey(userGroup.Name) && nameUserGroupMap[userGroup.Name] == userGroup)
                    {
                        nameUserGroupMap.Remove(userGroup.Name);
                    }
                    onUserGroupRemoved(new ManagedObjectEventArgs<UserGroup>(userGroup, null));
                }
                else
                {
                    RemoveUserGroup(userGroup.ID);
                }
            }
        }
        public void RemoveUserGroup(int id)
        {
            if (idUserGroupMap.ContainsKey(id))
            {
                RemoveUserGroup(idUserGroupMap[id]);
            }
        }
        /// <summary>
        /// name must not be null, since ContainsKey throws on a null key.
        /// </summary>
        public void RemoveUserGroup(string name)
        {
            if (nameUserGroupMap.ContainsKey(name))
            {
                RemoveUserGroup(nameUserGroupMap[name]);
            }
        }

        /// <summary>
        /// Shared accumulators for the group-hierarchy walks. The private recursive methods only
        /// append, so callers clear the relevant list first. The ReadOnlyCollection returned wraps
        /// the field itself, so a later call that clears or refills it also changes a collection a
        /// caller is still holding.
        /// </summary>
        private List<UserGroup> userGroupParents = new List<UserGroup>();
        private List<UserGroup> userGroupChildren = new List<UserGroup>();
        /// <summary>
        /// Returns the user's direct groups followed by all their ancestor groups, each listed
        /// once. Ancestors build up in userGroupParents, which this method clears first.
        /// </summary>
        public ReadOnlyCollection<UserGroup> GetUserBelongGroups(User user)
        {
            userGroupParents.Clear();
            List<UserGroup> userBelongGroups = new List<UserGroup>();
            userBelongGroups.AddRange(user.BelongUserGroups);
            // The ancestors of every direct group go into the same userGroupParents list, which is
            // not cleared between groups, so gps grows with each pass and the Contains check keeps
            // each group once. Example: direct groups A and B with A.Parents={P} and B.Parents={Q}
            // give [A, B, P, Q].
            foreach (UserGroup group in user.BelongUserGroups)
            {
                ReadOnlyCollection<UserGroup> gps = GetUserGroupParents(group);
                foreach (UserGroup gp in gps)
                {
                    if (userBelongGroups.Contains(gp))
                        continue;
                    userBelongGroups.Add(gp);
                }
            }
            return userBelongGroups.AsReadOnly();
        }
        /// <summary>
        /// Collects the roles a user holds, each once in first-found order. It starts with the
        /// user's own roles, then adds every role that contains one of them through OwnRoles at any
        /// depth. Last come the roles owned directly by each of the user's groups and their
        /// ancestor groups. user must not be null.
        /// </summary>
        public ReadOnlyCollection<Role> GetUserOwnRoles(User user)
        {
            List<Role> userOwnRoles = new List<Role>();
            userOwnRoles.AddRange(user.OwnRoles);
            // parents is cleared once and then accumulates across all of the user's roles; the
            // Contains check drops roles found from more than one starting role.
            ClearRoleParents();
            foreach (Role role in user.OwnRoles)
            {
                ReadOnlyCollection<Role> rs = GetRoleParents(role);
                foreach (Role r in rs)
                {
                    if (userOwnRoles.Contains(r))
                        continue;
                    userOwnRoles.Add(r);
                }
            }
            userGroupParents.Clear();
            // GetUserBelongGroups clears userGroupParents itself and yields direct groups plus
            // ancestors. Only each group's own OwnRoles are added here, not roles reached from
            // them through the role hierarchy.
            ReadOnlyCollection<UserGroup> bgs = GetUserBelongGroups(user);
            foreach (UserGroup roleGroup in bgs)
            {
                foreach (Role r in roleGroup.OwnRoles)
                {
                    if (userOwnRoles.Contains(r))
                        continue;
                    userOwnRoles.Add(r);
                }
            }
            return userOwnRoles.AsReadOnly();
        }
        /// <summary>
        /// Depth-first walk up Parents that appends each ancestor to userGroupParents once. It
        /// recurses into a parent even when that parent was already listed, so shared ancestors are
        /// visited again but not added twice. Example: C.Parents={B}, B.Parents={A} gives [B, A]
        /// after a clear.
        /// </summary>
        private ReadOnlyCollection<UserGroup> GetUserGroupParents(UserGroup userGroup)
        {
            foreach (UserGroup parent in userGroup.Parents)
            {
                if (!userGroupParents.Contains(parent))
                {
                    userGroupParents.Add(parent);
                }
                GetUserGroupParents(parent);
            }
            return userGroupParents.AsReadOnly();
        }
        /// <summary>
        /// Clears the shared list and then walks. An unknown ID returns a fresh empty collection
        /// that is not tied to the field.
        /// </summary>
        public ReadOnlyCollection<UserGroup> GetUserGroupParents(int userGroupId)
        {
            UserGroup userGroup = GetUserGroupByID(userGroupId);
            userGroupParents.Clear();
            if (null != userGroup)
            {
                return GetUserGroupParents(userGroup);
            }
            return new List<UserGroup>().AsReadOnly();
        }
        /// <summary>
        /// Name-based twin of the ID overload, with the same clearing and the same empty result for
        /// an unknown name.
        /// </summary>
        public ReadOnlyCollection<UserGroup> GetuserGroupParent(string userGroupName)
        {
            UserGroup userGroup = GetUserGroupByName(userGroupName);
            userGroupParents.Clear();
            if (null != userGroup)
            {
                return GetUserGroupParents(userGroup);
            }
            return new List<UserGroup>().AsReadOnly();
        }
        /// <summary>
        /// Finds descendants by scanning every group for those that list group among their Parents,
        /// then recursing into each match. Example: B.Parents={A}, C.Parents={B} gives [B, C] for
        /// A. Each level scans all groups, so cost grows with group count times depth.
        /// </summary>
        private ReadOnlyCollection<UserGroup> GetUserGroupChildren(UserGroup group)
        {
            foreach (UserGroup current in UserGroups)
            {
                if (current.Parents.Contains(group))
                {
                    if (!userGroupChildren.Contains(current))
                    {
                        userGroupChildren.Add(current);
                    }
                    GetUserGroupChildren(current);
                }
            }
            return userGroupChildren.AsReadOnly();
        }
        /// <summary>
        /// This overload clears userGroupChildren first, so the result holds only this group's
        /// descendants.
        /// </summary>
        public ReadOnlyCollection<UserGroup> GetUserGroupChildren(int userGroupId)
        {
            UserGroup userGroup = GetUserGroupByID(userGroupId);
            userGroupChildren.Clear();
            return GetUserGroupChildren(userGroup);
        }
        /// <summary>
        /// Like the id overload, this one clears the shared list first.
        /// </summary>
        public ReadOnlyCollection<UserGroup> GetUserGroupChildren(string userGroupName)
        {
            UserGroup userGroup = GetUserGroupByName(userGroupName);
            userGroupChildren.Clear();
            return GetUserGroupChildren(userGroup);
        }
        /// <summary>
        /// Returns users belonging directly to the group or to any descendant group, each once,
        /// with users found through descendants before the group's own. The children view is copied
        /// into groups so the group itself can be appended without altering the shared field. A
        /// null group gives an empty collection.
        /// </summary>
        public ReadOnlyCollection<User> GetUserGroupOwnUsers(UserGroup group)
        {
            List<User> userGroupOwnUsers = new List<User>();
            if (null != group)
            {
                ReadOnlyCollection<User> users = Users;
                userGroupChildren.Clear();
                ReadOnlyCollection<UserGroup> cs = GetUserGroupChildren(group);
                List<UserGroup> groups = new List<UserGroup>();
                groups.AddRange(cs);
                groups.Add(group);
                foreach (UserGroup userGroup in groups)
                {
                    foreach (User user in users)
                    {
                        if (user.BelongUserGroups.Contains(userGroup))
                        {
                            if (!userGroupOwnUsers.Contains(user))
                            {
                                userGroupOwnUsers.Add(user);
                            }
                        }
                    }
                }
            }
            return userGroupOwnUsers.AsReadOnly();
        }
        public ReadOnlyCollection<User> GetUserGroupOwnUsers(int groupId)
        {
            UserGroup userGroup = GetUserGroupByID(groupId);
            if (null != userGroup)
            {
                return GetUserGroupOwnUsers(userGroup);
            }
            return new List<User>().AsReadOnly();
        }
        public ReadOnlyCollection<User> GetUserGroupOwnUsers(string groupName)
        {
            UserGroup userGroup = GetUserGroupByName(groupName);
            if (null != userGroup)
            {
                return GetUserGroupOwnUsers(userGroup);
            }
            return new List<User>().AsReadOnly();
        }
        /// <summary>
        /// Builds a group's roles in three stages: its own OwnRoles, then the OwnRoles of every
        /// ancestor group, then every role reachable downward through OwnRoles from any role
        /// gathered so far. group must not be null.
        /// </summary>
        public ReadOnlyCollection<Role> GetUserGroupOwnRoles(UserGroup group)
        {
            List<Role> userGroupOwnRoles = new List<Role>();
            userGroupOwnRoles.AddRange(group.OwnRoles);
            userGroupParents.Clear();
            ReadOnlyCollection<UserGroup> gps = GetUserGroupParents(group);
            foreach (UserGroup groupParent in gps)
            {
                foreach (Role role in groupParent.OwnRoles)
                {
                    if (!userGroupOwnRoles.Contains(role))
                    {
                        userGroupOwnRoles.Add(role);
                    }
                }
            }
            // The loop walks a copy because it appends to userGroupOwnRoles, and a List throws
            // InvalidOperationException if it changes while being enumerated. Roles appended here
            // are not expanded again, but GetRoleChridren already recurses to full depth.
            foreach (Role role in new System.Collections.ArrayList(userGroupOwnRoles))
            {
                // Cleared for each role so that rCs holds only that role's descendants.
                roleChildren.Clear();
                ReadOnlyCollection<Role> rCs = GetRoleChridren(role);
                foreach (Role roleChild in rCs)
                {
                    if (!userGroupOwnRoles.Contains(roleChild))
                    {
                        userGroupOwnRoles.Add(roleChild);
                    }
                }
            }
            return userGroupOwnRoles.AsReadOnly();
        }
        public ReadOnlyCollection<Role> GetUserGroupOwnRoles(int groupId)
        {
            UserGroup userGroup = GetUserGroupByID(groupId);
            if (null != userGroup)
            {
                return GetUserGroupOwnRoles(userGroup);
            }
            return new List<Role>().AsReadOnly();
        }
        public ReadOnlyCollection<Role> GetUserGroupOwnRoles(string groupName)
        {
            UserGroup userGroup = GetUserGroupByName(groupName);
            if (null != userGroup)
            {
                return GetUserGroupOwnRoles(userGroup);
            }
            return new List<Role>().AsReadOnly();
        }


        private bool firstGetRoleParent = true;
        /// <summary>
        /// Shared accumulator for GetRoleParents; ClearRoleParents empties it, and the collections
        /// returned are views over it.
        /// </summary>
        private List<Role> parents = new List<Role>();

        /// <summary>
        /// Public but does not clear: results add to whatever earlier calls left in parents, so
        /// call ClearRoleParents first unless accumulating on purpose, as GetUserOwnRoles does. A
        /// parent is any role whose OwnRoles contains the given one, found by scanning all roles at
        /// each level. Example: A.OwnRoles={B}, B.OwnRoles={C}; for C this yields [B, A].
        /// </summary>
        public ReadOnlyCollection<Role> GetRoleParents(Role role)
        {
            foreach (Role parent in Roles)
            {
                if (parent.OwnRoles.Contains(role))
                {
                    if (!parents.Contains(parent))
                    {
                        parents.Add(parent);
                    }
                    GetRoleParents(parent);
                }
            }
            return parents.AsReadOnly();
        }
        public void ClearRoleParents()
        {
            parents.Clear();
        }
        /// <summary>
        /// Clears before walking; an unknown ID returns a fresh empty collection.
        /// </summary>
        public ReadOnlyCollection<Role> GetRoleParents(int roleId)
        {
            Role role = GetRoleByID(roleId);
            ClearRoleParents();
            if (null != role)
            {
                return GetRoleParents(role);
            }
            return new List<Role>().AsReadOnly();
        }
        /// <summary>
        /// Name-based twin of the ID overload, with the same clearing.
        /// </summary>
        public ReadOnlyCollection<Role> GetRoleParents(string roleName)
        {
            Role role = GetRoleByName(roleName);
            ClearRoleParents();
            if (null != role)
            {
                return GetRoleParents(role);
            }
            return new List<Role>().AsReadOnly();
        }


        private bool firstGetChrildren = true;
        /// <summary>
        /// Shared accumulator for GetRoleChridren, cleared by each public overload and by callers
        /// before a walk; results are views over it.
        /// </summary>
        private List<Role> roleChildren = new List<Role>();

        /// <summary>
        /// Depth-first walk down OwnRoles that adds each reachable role once. Example:
        /// A.OwnRoles={B}, B.OwnRoles={C} gives [B, C] for A.
        /// </summary>
        private ReadOnlyCollection<Role> GetRoleChridren(Role role)
        {
            foreach (Role child in role.OwnRoles)
            {
                if (role.OwnRoles.Contains(child))
                {
                    if (!roleChildren.Contains(child))
                    {
                        roleChildren.Add(child);
                    }
                    GetRoleChridren(child);
                }
            }
            return roleChildren.AsReadOnly();
        }
        /// <summary>
        /// Clears the shared list first; an unknown ID returns a fresh empty collection.
        /// </summary>
        public ReadOnlyCollection<Role> GetRoleChridren(int roleId)
        {
            Role role = GetRoleByID(roleId);
            roleChildren.Clear();
            if (null != role)
            {
                return GetRoleChridren(role);
            }
            return new List<Role>().AsReadOnly();
        }
        public ReadOnlyCollection<Role> GetRoleChridren(string roleName)
        {
            Role role = GetRoleByName(roleName);
            roleChildren.Clear();
            if (null != role)
            {
                return GetRoleChridren(role);
            }
            return new List<Role>().AsReadOnly();
        }
        /// <summary>
        /// Gathers users tied to a role, each once. These are users whose own roles include it or
        /// any role below it through OwnRoles. Also included is every user belonging directly to a
        /// group that GetRoleBelongUserGroups returns for the role's name. role must not be null.
        /// </summary>
        public ReadOnlyCollection<User> GetRoleOwnUsers(Role role)
        {
            List<User> roleOwnUsers = new List<User>();
            ReadOnlyCollection<User> users = Users;
            roleChildren.Clear();
            // The view over roleChildren is copied into a new list so the role itself can be
            // appended without changing the shared field.
            ReadOnlyCollection<Role> cs = GetRoleChridren(role);
            List<Role> roles = new List<Role>();
            roles.AddRange(cs);
            roles.Add(role);
            foreach (Role heldRole in roles)
            {
                foreach (User current in users)
                {
                    if (current.OwnRoles.Contains(heldRole))
                    {
                        if (!roleOwnUsers.Contains(current))
                        {
                            roleOwnUsers.Add(current);
                        }
                    }
                }
            }
            // The group lookup goes by name, so it resolves through nameRoleMap to whichever role
            // is currently registered under that name.
            ReadOnlyCollection<UserGroup> groups = GetRoleBelongUserGroups(role.Name);
            if (null != groups)
            {
                foreach (UserGroup group in groups)
                {
                    ReadOnlyCollection<User> allUsers = GetInstance().Users;
                    if (null != allUsers)
                    {
                        foreach (User user in allUsers)
                        {
                            if (user.BelongUserGroups.Contains(group))
                            {
                                if (!roleOwnUsers.Contains(user))
                                {
                                    roleOwnUsers.Add(user);
                                }
                            }
                        }
                    }
                }
            }
            return roleOwnUsers.AsReadOnly();
        }
        public ReadOnlyCollection<User> GetRoleOwnUsers(int roleId)
        {
            Role role = GetRoleByID(roleId);
            if (null != role)
            {
                return GetRoleOwnUsers(role);
            }
            return new List<User>().AsReadOnly();
        }
        public ReadOnlyCollection<User> GetRoleOwnUsers(string roleName)
        {
            Role role = GetRoleByName(roleName);
            if (null != role)
            {
                return GetRoleOwnUsers(role);
            }
            return new List<User>().AsReadOnly();
        }
        /// <summary>
        /// Returns groups that own the role directly, each followed by its ancestors and
        /// descendants. Example: G owns R, G.Parents={P}, H.Parents={G} gives [G, P, H]. A group
        /// already added as a relative is not expanded again when the loop reaches it as an owner,
        /// because the Contains check guards the whole block.
        /// </summary>
        public ReadOnlyCollection<UserGroup> GetRoleBelongUserGroups(Role role)
        {
            List<UserGroup> roleBelongUserGroups = new List<UserGroup>();
            ReadOnlyCollection<UserGroup> userGroups = UserGroups;
            foreach (UserGroup userGroup in userGroups)
            {
                if (userGroup.OwnRoles.Contains(role))
                {
                    if (!roleBelongUserGroups.Contains(userGroup))
                    {
                        roleBelongUserGroups.Add(userGroup);
                        // Cleared before each walk, since the private walks only append; the
                        // previous group's view has been fully read by then.
                        userGroupParents.Clear();
                        ReadOnlyCollection<UserGroup> groups = GetUserGroupParents(userGroup);
                        foreach (UserGroup parentGroup in groups)
                        {
                            if (!roleBelongUserGroups.Contains(parentGroup))
                            {
                                roleBelongUserGroups.Add(parentGroup);
                            }
                        }
                        userGroupChildren.Clear();
                        ReadOnlyCollection<UserGroup> cs = GetUserGroupChildren(userGroup);
                        foreach (UserGroup childGroup in cs)
                        {
                            if (!roleBelongUserGroups.Contains(childGroup))
                            {
                                roleBelongUserGroups.Add(childGroup);
                            }
                        }
                    }
                }
            }
            return roleBelongUserGroups.AsReadOnly();
        }
        /// <summary>
        /// Internal ID and name overloads return a fresh empty collection when no role matches.
        /// </summary>
        internal ReadOnlyCollection<UserGroup> GetRoleBelongUserGroups(int roleId)
        {
            Role role = GetRoleByID(roleId);
            if (null != role)
            {
                return GetRoleBelongUserGroups(role);
            }
            return new List<UserGroup>().AsReadOnly();
        }
        internal ReadOnlyCollection<UserGroup> GetRoleBelongUserGroups(string roleName)
        {
            Role role = GetRoleByName(roleName);
            if (null != role)
            {
                return GetRoleBelongUserGroups(role);
            }
            return new List<UserGroup>().AsReadOnly();
        }

        /// <summary>
        /// Live read-only view over the role list, like Users.
        /// </summary>
        public ReadOnlyCollection<Role> Roles
        {
            get
            {
                return roles.AsReadOnly();
            }
        }
        public int GetRoleCount()
        {
            return roles.Count;
        }
        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public Role GetRoleByIndex(int index)
        {
            if (0 <= index && index < roles.Count)
            {
                return roles[index];
            }
            return null;
        }
        public Role GetRoleByID(int id)
        {
            if (idRoleMap.ContainsKey(id))
            {
                return idRoleMap[id];
            }
            return null;
        }
        public Role GetRoleByName(string name)
        {
            if (null != name && nameRoleMap.ContainsKey(name))
            {
                return nameRoleMap[name];
            }
            return null;
        }
        /// <summary>
        /// Clears roles without raising RoleRemoving or RoleRemoved.
        /// </summary>
        public void ClearRole()
        {
            roles.Clear();
            idRoleMap.Clear();
            nameRoleMap.Clear();
        }
        /// <summary>
        /// Same replace-by-ID behaviour as AddUser, applied to roles.
        /// </summary>
        public bool AddRole(Role role)
        {
            if (null != role && role.IsValid())
            {
                RemoveRole(role);
                roles.Add(role);
                idRoleMap[role.ID] = role;
                nameRoleMap[role.Name] = role;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same flow as RemoveUser(User): it raises a cancelable event, updates the list and maps,
        /// raises the removed event, and falls back to the ID when this object is not listed.
        /// </summary>
        public void RemoveRole(Role role)
        {
            if (null != role && role.IsValid())
            {
                if (roles.Contains(role))
                {
                    ManagedObjectCancelEventArgs<Role> eventArgs = new ManagedObjectCancelEventArgs<Role>(role, null);
                    onRoleRemoving(eventArgs);
                    if (eventArgs.Cancel)
                    {
                        return;
                    }
                    roles.Remove(role);
                    idRoleMap.Remove(role.ID);
                    if (nameRoleMap.ContainsKey(role.Name) && nameRoleMap[role.Name] == role)
                    {
                        nameRoleMap.Remove(role.Name);
                    }
                    onRoleRemoved(new ManagedObjectEventArgs<Role>(role, null));
                }
                else
                {
                    RemoveRole(role.ID);
                }
            }
        }
        public void RemoveRole(int id)
        {
            if (idRoleMap.ContainsKey(id))
            {
                RemoveRole(idRoleMap[id]);
            }
        }
        /// <summary>
        /// name must not be null, since ContainsKey throws on a null key.
        /// </summary>
        public void RemoveRole(string name)
        {
            if (nameRoleMap.ContainsKey(name))
            {
                RemoveRole(nameRoleMap[name]);
            }
        }

        /// <summary>
        /// True only when a user is registered under exactly this name; a null name gives false.
        /// </summary>
        public bool VerifyUserName(string userName)
        {
            return (null != GetUserByName(userName));
        }
        /// <summary>
        /// An unknown user gives false; otherwise User.VerifyPassword decides.
        /// </summary>
        public bool VerifyPassword(int userID, string password)
        {
            User user = GetUserByID(userID);
            if (null != user)
            {
                return user.VerifyPassword(password);
            }
            return false;
        }
        public bool VerifyPassword(string userName, string password)
        {
            User user = GetUserByName(userName);
            if (null != user)
            {
                return user.VerifyPassword(password);
            }
            return false;
        }
        /// <summary>
        /// Each overload finds the user by ID or name and returns false when none is found.
        /// Otherwise the right, resource type and resource ID or name go unchanged to
        /// User.VerifyPermission.
        /// </summary>
        public bool VerifyPermission(int userID, int right, int resourceType, int resourceID)
        {
            User user = GetUserByID(userID);
            if (null != user)
            {
                return user.VerifyPermission(right, resourceType, resourceID);
            }
            return false;
        }
        public bool VerifyPermission(int userID, int right, int resourceType, string resourceName)
        {
            User user = GetUserByID(userID);
            if (null != user)
            {
                return user.VerifyPermission(right, resourceType, resourceName);
            }
            return false;
        }
        public bool VerifyPermission(string userName, int right, int resourceType, int resourceID)
        {
            User user = GetUserByName(userName);
            if (null != user)
            {
                return user.VerifyPermission(right, resourceType, resourceID);
            }
            return false;
        }
        public bool VerifyPermission(string userName, int right, int resourceType, string resourceName)
        {
            User user = GetUserByName(userName);
            if (null != user)
            {
                return user.VerifyPermission(right, resourceType, resourceName);
            }
            return false;
        }
    }
}
