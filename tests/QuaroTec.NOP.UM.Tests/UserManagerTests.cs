/*
 * Tests the UserManager singleton: registering, replacing and removing users, groups and roles,
 * the events around removal, password storage and checks, and the queries that walk group and role
 * hierarchies. Every test starts from empty lists because the constructor clears them, and xUnit
 * builds a new class instance for each test. Event handlers are detached in finally blocks, so a
 * handler from one test never fires in another that uses the same instance.
 */
using System.Collections.Generic;
using Chris.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaroTec.NOP.UM.Tests
{
    public class UserManagerTests
    {
        private readonly UserManager m = UserManager.GetInstance();

        public UserManagerTests()
        {
            m.ClearUser();
            m.ClearUserGroup();
            m.ClearRole();
        }

        [Fact]
        public void RegistryAddsReplacesFindsAndRemoves()
        {
            List<string> removed = new List<string>();
            UserManager.ManagedObjectEventHandler<User> onRemoved = (s, e) => removed.Add(e.ManagedObjectOld.Name);
            m.UserRemoved += onRemoved;
            try
            {
                // A blank name is refused. Adding a user whose ID 1 is already present replaces
                // the old one and raises UserRemoved with the old alice.
                Assert.True(m.AddUser(new User(1, "alice")));
                Assert.False(m.AddUser(new User(2, " ")));
                User alice2 = new User(1, "alice2");
                Assert.True(m.AddUser(alice2));
                Assert.Equal(1, m.GetUserCount());
                Assert.Same(alice2, m.GetUserByID(1));
                Assert.Same(alice2, m.GetUserByIndex(0));
                Assert.Null(m.GetUserByName("alice"));
                Assert.Equal(new[] { "alice" }, removed);
                m.RemoveUser("alice2");
                Assert.Empty(m.Users);
                // bob and otherBob share a name but differ in ID; removing bob by object leaves
                // otherBob, so this removal does not go by name.
                User bob = new User(3, "bob"), otherBob = new User(4, "bob");
                m.AddUser(bob);
                m.AddUser(otherBob);
                m.RemoveUser(bob);
                Assert.Same(otherBob, m.GetUserByName("bob"));
                m.RemoveUser(otherBob);

                UserGroup staff = new UserGroup(1, "staff");
                Assert.True(m.AddUserGroup(staff));
                Assert.Same(staff, m.GetUserGroupByName("staff"));
                Assert.Same(staff, m.GetUserGroupByIndex(0));
                m.RemoveUserGroup(1);
                Assert.Equal(0, m.GetUserGroupCount());

                Role reader = new Role(1, "reader");
                Assert.True(m.AddRole(reader));
                Assert.Same(reader, m.GetRoleByID(1));
                // A different Role object with the same ID 1 removes reader, so removal by object
                // matches on ID rather than on name or reference.
                m.RemoveRole(new Role(1, "copy"));
                Assert.Empty(m.Roles);
            }
            finally
            {
                m.UserRemoved -= onRemoved;
            }
        }

        [Fact]
        public void RemovingListenerCancelsRemoval()
        {
            // Setting Cancel in a RoleRemoving handler keeps the role registered; after the
            // handler is detached, the same call succeeds.
            UserManager.ManagedObjectCancelEventHandler<Role> veto = (s, e) => e.Cancel = true;
            Role reader = new Role(1, "reader");
            m.AddRole(reader);
            m.RoleRemoving += veto;
            try
            {
                m.RemoveRole("reader");
                Assert.Same(reader, m.GetRoleByName("reader"));
            }
            finally
            {
                m.RoleRemoving -= veto;
            }
            m.RemoveRole("reader");
            Assert.Equal(0, m.GetRoleCount());
        }

        [Fact]
        public void PasswordIsStoredEncodedAndVerified()
        {
            User alice = new User(1, "alice", "secret", null);
            // The user keeps only the DES code of the password, and the same text always gives the
            // same code.
            Assert.Equal(DES.Encode("secret"), alice.EncodedPassword);
            Assert.NotEqual("secret", alice.EncodedPassword);
            m.AddUser(alice);
            Assert.True(m.VerifyPassword(1, "secret"));
            Assert.True(m.VerifyPassword("alice", "secret"));
            Assert.True(m.VerifyUserName("alice"));
            Assert.False(m.VerifyUserName("bob"));
        }

        [Fact]
        public void WrongOrNullPasswordIsRefused()
        {
            User alice = new User(1, "alice", "secret", null);
            m.AddUser(alice);
            // The comparison is case-sensitive. A user created without a password accepts null and
            // refuses any text, while a user with a password refuses null.
            Assert.False(alice.VerifyPassword("Secret"));
            Assert.False(alice.VerifyPassword(null));
            Assert.False(m.VerifyPassword("nobody", "secret"));
            Assert.True(new User(2, "bob").VerifyPassword(null));
            Assert.False(new User(2, "bob").VerifyPassword("secret"));
        }

        [Fact]
        public void GroupHierarchyQueries()
        {
            UserGroup root = new UserGroup(1, "root"), staff = new UserGroup(2, "staff"), dev = new UserGroup(3, "dev");
            staff.Parents.Add(root);
            dev.Parents.Add(staff);
            Role r = new Role(1, "r"), sub = new Role(2, "sub");
            r.OwnRoles.Add(sub);
            root.OwnRoles.Add(r);
            User u = new User(1, "u");
            u.BelongUserGroups.Add(dev);
            m.AddUserGroup(root);
            m.AddUserGroup(staff);
            m.AddUserGroup(dev);
            m.AddRole(r);
            m.AddRole(sub);
            m.AddUser(u);

            // Parents are listed nearest first, so dev's parents are staff and then root; unknown
            // IDs and names give an empty list, not null.
            Assert.Equal(new[] { staff, root }, m.GetUserGroupParents(3));
            Assert.Equal(new[] { staff, root }, m.GetuserGroupParent("dev"));
            Assert.Empty(m.GetUserGroupParents(99));
            Assert.Empty(m.GetuserGroupParent("none"));
            Assert.Equal(new[] { staff, dev }, m.GetUserGroupChildren(1));
            Assert.Equal(new[] { staff, dev }, m.GetUserGroupChildren("root"));
            // u is in dev, two levels below root, yet counts as a user of root, and dev gets r and
            // its contained sub from root.
            Assert.Equal(new[] { u }, m.GetUserGroupOwnUsers(1));
            Assert.Equal(new[] { r, sub }, m.GetUserGroupOwnRoles(3));
            // A user's groups begin with the direct group and follow its parents upward.
            Assert.Equal(new[] { dev, staff, root }, m.GetUserBelongGroups(u));
        }

        [Fact]
        public void RoleHierarchyQueries()
        {
            Role a = new Role(1, "A"), b = new Role(2, "B"), c = new Role(3, "C");
            a.OwnRoles.Add(b);
            b.OwnRoles.Add(c);
            UserGroup g = new UserGroup(1, "g"), child = new UserGroup(2, "child");
            g.OwnRoles.Add(b);
            child.Parents.Add(g);
            User u1 = new User(1, "u1"), u2 = new User(2, "u2");
            u1.OwnRoles.Add(c);
            u2.BelongUserGroups.Add(child);
            m.AddRole(a);
            m.AddRole(b);
            m.AddRole(c);
            m.AddUserGroup(g);
            m.AddUserGroup(child);
            m.AddUser(u1);
            m.AddUser(u2);

            m.ClearRoleParents();
            // C is contained by B, and B by A, so C's parents are B then A, and A's children are B
            // then C.
            Assert.Equal(new[] { b, a }, m.GetRoleParents(c));
            Assert.Equal(new[] { b, a }, m.GetRoleParents("C"));
            Assert.Equal(new[] { b, c }, m.GetRoleChridren(1));
            // B's users include u1, who owns C inside B, and u2, who gets B through child's parent
            // g.
            Assert.Equal(new[] { u1, u2 }, m.GetRoleOwnUsers("B"));
            Assert.Equal(new[] { g, child }, m.GetRoleBelongUserGroups(b));
            // For u1 the directly owned C is followed by the roles that contain it, while u2's
            // group-derived B is listed alone.
            Assert.Equal(new[] { c, b, a }, m.GetUserOwnRoles(u1));
            Assert.Equal(new[] { b }, m.GetUserOwnRoles(u2));
        }

        [Fact]
        public void QueriesDoNotKeepAnEarlierQuerysResult()
        {
            UserGroup root = new UserGroup(1, "root"), staff = new UserGroup(2, "staff"), dev = new UserGroup(3, "dev");
            staff.Parents.Add(root);
            dev.Parents.Add(staff);
            Role a = new Role(1, "A"), b = new Role(2, "B"), c = new Role(3, "C"), d = new Role(4, "D");
            a.OwnRoles.Add(b);
            c.OwnRoles.Add(d);
            User inRoot = new User(1, "inRoot"), ownsB = new User(2, "ownsB");
            inRoot.BelongUserGroups.Add(root);
            ownsB.OwnRoles.Add(b);
            foreach (UserGroup g in new[] { root, staff, dev }) m.AddUserGroup(g);
            foreach (Role r in new[] { a, b, c, d }) m.AddRole(r);

            // Each assertion follows an unrelated query with a larger result, and the expected
            // lists contain none of those earlier entries.
            m.GetUserGroupChildren(1);
            Assert.Equal(new[] { dev }, m.GetUserGroupChildren("staff"));
            m.GetUserGroupParents(3);
            Assert.Equal(new[] { root }, m.GetUserBelongGroups(inRoot));
            m.GetRoleParents("D");
            Assert.Equal(new[] { b, a }, m.GetUserOwnRoles(ownsB));
        }

        [Fact]
        public void NameListsTurnIntoDescriptionsAndBack()
        {
            m.AddUser(new User(1, "alice", "Alice A"));
            m.AddUser(new User(2, "bob"));
            // Names are trimmed at the commas and each maps to its description, or to itself when
            // it has none. An unknown name like x passes through unchanged. The reverse call maps
            // descriptions back to names, and null gives null.
            Assert.Equal("Alice A,bob,x", m.GetUserNameDescriptionString("alice, bob,x"));
            Assert.Equal("alice,bob,x", m.GetUserNameString("Alice A,bob,x"));
            Assert.Null(m.GetUserNameString(null));
        }

        [Fact]
        public void CopyAndShow()
        {
            Role reader = new Role(1, "reader", "Reader");
            UserGroup root = new UserGroup(1, "root");
            Permission p = new Permission();
            User alice = new User(1, "alice", "pw", "Alice");
            alice.OwnRoles.Add(reader);
            alice.BelongUserGroups.Add(root);
            alice.OwnPermissions.Add(p);
            User copy = new User();
            // Copy takes over the name, description, encoded password and the role, group and
            // permission lists, and refuses null.
            Assert.True(copy.Copy(alice));
            // ToString shows the description in parentheses when there is one; GetNameDescription
            // falls back to the name when the description is blank.
            Assert.Equal("alice(Alice)", copy.ToString());
            Assert.Equal(alice.EncodedPassword, copy.EncodedPassword);
            Assert.Equal(new[] { reader }, copy.OwnRoles);
            Assert.Equal(new[] { root }, copy.BelongUserGroups);
            Assert.Equal(new[] { p }, copy.OwnPermissions);
            Assert.False(copy.Copy(null));
            Assert.Equal("Alice", alice.GetNameDescription());
            Assert.Equal("bob", new User(2, "bob", " ").GetNameDescription());

            UserGroup staff = new UserGroup(2, "staff");
            staff.Parents.Add(root);
            UserGroup groupCopy = new UserGroup();
            Assert.True(groupCopy.Copy(staff));
            Assert.Equal("staff", groupCopy.ToString());
            Assert.Equal(new[] { root }, groupCopy.Parents);

            Role roleCopy = new Role();
            Assert.True(roleCopy.Copy(reader));
            Assert.Equal("reader(Reader)", roleCopy.ToString());
            Assert.Equal("Reader", roleCopy.GetNameDescription());
        }
    }
}
