/*
 * Sets up a permission chain and prints what the user manager answers for it. It registers a
 * Document resource type with ID 10. A reader role may read documents 1 to 100, and an editor role
 * includes reader and may also write documents 1 to 10. A staff group holds reader. alice gets
 * editor directly, while bob has only what the staff group gives him.
 */
using System;
using QuaroTec.NOP.UM;

namespace QuaroTec.NOP.UM.Example
{
    /// <summary>
    /// Registers a few users, groups and roles, then prints a password check and permission checks.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            const int Read = 1, Write = 2;
            ResourceManager.GetInstance().AddResourceType(new ResourceTypeID(10, "Document", "Documents"));

            Role reader = new Role(1, "reader");
            reader.OwnPermissions.Add(new Permission(Read, 10, "~1-100"));
            Role editor = new Role(2, "editor");
            editor.OwnRoles.Add(reader);
            editor.OwnPermissions.Add(new Permission(Write, 10, "~1-10"));
            UserGroup staff = new UserGroup(1, "staff");
            staff.OwnRoles.Add(reader);

            User alice = new User(1, "alice", "secret", "Alice");
            alice.OwnRoles.Add(editor);
            User bob = new User(2, "bob", "hunter2", "Bob");
            bob.BelongUserGroups.Add(staff);

            UserManager manager = UserManager.GetInstance();
            manager.AddRole(reader);
            manager.AddRole(editor);
            manager.AddUserGroup(staff);
            manager.AddUser(alice);
            manager.AddUser(bob);

            Console.WriteLine("alice with password 'secret': " + manager.VerifyPassword("alice", "secret"));
            Console.WriteLine("alice with password 'guess': " + manager.VerifyPassword("alice", "guess"));
            // Document 5 lies in both ID ranges and document 50 only in the read range 1 to 100,
            // so these checks separate the read grant from the write grant.
            Console.WriteLine("alice may write document 5: " + manager.VerifyPermission("alice", Write, 10, 5));
            Console.WriteLine("alice may write document 50: " + manager.VerifyPermission("alice", Write, 10, 50));
            Console.WriteLine("bob may read document 50: " + manager.VerifyPermission("bob", Read, 10, 50));
            Console.WriteLine("bob may write document 5: " + manager.VerifyPermission("bob", Write, 10, 5));
            Console.WriteLine("users: " + manager.GetUserNameDescriptionString("alice,bob"));
        }
    }
}
