/*
 * Tests how a permission check reaches a grant: through nested roles, through parent groups and
 * through a user's own permissions, with right, resource type and resource identity all having to
 * match. The constructor empties the shared UserManager singleton, and xUnit runs it before each
 * test, so users added in one test don't answer checks in another. Collecting permissions is
 * expected to list each one once, even when several paths or a cycle of roles lead to it.
 */
using System.Collections.Generic;
using Xunit;

namespace QuaroTec.NOP.UM.Tests
{
    public class PermissionTests
    {
        private readonly UserManager m = UserManager.GetInstance();

        public PermissionTests()
        {
            m.ClearUser();
            m.ClearUserGroup();
            m.ClearRole();
        }

        [Fact]
        public void PermissionIsFoundThroughRolesGroupsAndOwnPermissions()
        {
            UserGroup root = new UserGroup(1, "root"), staff = new UserGroup(2, "staff");
            root.OwnPermissions.Add(new Permission(2, 20, "^^re$~5-9"));
            staff.Parents.Add(root);
            Role sub = new Role(2, "sub"), role = new Role(1, "role");
            sub.OwnPermissions.Add(new Permission(1, 10, "~1-5,9"));
            role.OwnRoles.Add(sub);
            User alice = new User(1, "alice");
            alice.BelongUserGroups.Add(staff);
            alice.OwnRoles.Add(role);
            alice.OwnPermissions.Add(new Permission(4, 30, "#log"));
            alice.OwnPermissions.Add(new Permission(4, 40, "$~7"));
            m.AddUser(alice);

            // ID 9 is granted by sub's ~1-5,9, which alice reaches only through role containing
            // sub; the check for user ID 2 fails because no user 2 is registered.
            Assert.True(m.VerifyPermission(1, 1, 10, 9));
            Assert.True(m.VerifyPermission("alice", 4, 30, "log"));
            Assert.False(m.VerifyPermission(2, 1, 10, 9));
            // readme matches the regex part ^re and parent ID 7 lies in 5-9, a grant alice gets
            // from root through staff's parent link.
            Assert.True(alice.VerifyPermission(2, 20, "readme", 7));
            // The empty part before $ accepts any name, so only the parent ID is checked: 7 passes
            // and 8 fails.
            Assert.True(alice.VerifyPermission(4, 40, "any", 7));
            Assert.False(alice.VerifyPermission(4, 40, "any", 8));
            Assert.True(staff.VerifyPermissionWithResourceIdentityDescription(2, 20, "#report$~5"));
            Assert.True(role.VerifyPermission(1, 10, 3));
            Assert.True(sub.OwnPermissions[0].VerifyPermission(1, 10, 4));
        }

        [Fact]
        public void RightTypeAndIdentityMustAllMatch()
        {
            Permission ids = new Permission(3, 10, "~1-5,9");
            Assert.True(ids.VerifyPermission(3, 10, 5));
            Assert.False(ids.VerifyPermission(4, 10, 5));
            Assert.False(ids.VerifyPermission(1, 11, 5));
            // Right 4, type 11 and ID 6 outside 1-5,9 each fail, and a name never matches an
            // ID-only description.
            Assert.False(ids.VerifyPermission(1, 10, 6));
            Assert.False(ids.VerifyPermission(1, 10, "five"));

            Permission names = new Permission(1, 10, "^^doc");
            Assert.True(names.VerifyPermission(1, 10, "docs"));
            Assert.False(names.VerifyPermission(1, 10, "readme"));
            // The description carries a parent part that the one-part permission lacks, so it
            // fails although docs matches ^doc.
            Assert.False(names.VerifyPermissionWithResourceIdentityDescription(1, 10, "#docs$~1"));
        }

        [Fact]
        public void ResourceTypeAllStillChecksTheRight()
        {
            // ResourceTypeAll with a null description matches any type and identity, yet the right
            // must still match: right 2 is refused.
            Permission anyType = new Permission(1, Permission.ResourceTypeAll, null);
            Assert.True(anyType.VerifyPermission(1, 10, 5));
            Assert.True(anyType.VerifyPermission(1, 20, "doc"));
            Assert.False(anyType.VerifyPermission(2, 10, 5));
            User alice = new User(1, "alice");
            alice.OwnPermissions.Add(anyType);
            m.AddUser(alice);
            Assert.True(m.VerifyPermission("alice", 1, 30, 7));
            Assert.False(m.VerifyPermission("alice", 2, 30, 7));
            Assert.True(new Permission().VerifyPermission(6, 30, "doc"));
        }

        [Fact]
        public void AllPermissionsAreCollectedOnce()
        {
            Permission p1 = new Permission(1, 10, null), p2 = new Permission(2, 10, null);
            Permission p3 = new Permission(4, 10, null), p4 = new Permission(8, 10, null);
            Role sub = new Role(2, "sub"), role = new Role(1, "role");
            sub.OwnPermissions.Add(p1);
            role.OwnRoles.Add(sub);
            role.OwnPermissions.Add(p2);
            UserGroup parent = new UserGroup(1, "parent"), child = new UserGroup(2, "child");
            parent.OwnPermissions.Add(p3);
            child.Parents.Add(parent);
            child.OwnRoles.Add(role);
            child.OwnPermissions.Add(p1);
            User alice = new User(1, "alice");
            alice.BelongUserGroups.Add(child);
            alice.OwnRoles.Add(role);
            alice.OwnPermissions.Add(p4);

            // p1 is reachable through sub and again directly from child, yet the result holds it
            // once, so the count is 4, not 5.
            Assert.Equal(new HashSet<Permission> { p1, p2, p3, p4 }, new HashSet<Permission>(alice.GetAllPermission()));
            Assert.Equal(4, alice.GetAllPermission().Count);
            Assert.Equal(new HashSet<Permission> { p1, p2, p3 }, new HashSet<Permission>(child.GetAllPermission()));
            Assert.Equal(new HashSet<Permission> { p1, p2 }, new HashSet<Permission>(role.GetAllPermission()));
        }

        [Fact]
        public void RoleCycleEndsInGetAllPermission()
        {
            Permission pa = new Permission(1, 10, null), pb = new Permission(2, 10, null);
            Role a = new Role(1, "a"), b = new Role(2, "b");
            a.OwnRoles.Add(b);
            b.OwnRoles.Add(a);
            a.OwnPermissions.Add(pa);
            b.OwnPermissions.Add(pb);
            // a contains b and b contains a; the walk still ends with both permissions, and right
            // 4, held by neither, is refused.
            Assert.Equal(new HashSet<Permission> { pa, pb }, new HashSet<Permission>(a.GetAllPermission()));
            Assert.False(a.VerifyPermission(4, 10, 1));
        }
    }
}
