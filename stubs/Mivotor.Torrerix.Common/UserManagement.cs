// Stand-in for the platform's user management and logon (no sign-in service here): a user, a role
// with its privileges, access control entries and the exceptions the callers throw.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Torrerix.Common.UserManagement.Logon
{
    public class User
    {
        public User(string name, string fullName)
        {
            Name = name;
            FullName = fullName;
        }

        public string Name { get; }
        public string FullName { get; }
    }

    public class LogonRole
    {
        private readonly HashSet<string> m_Privileges;

        public LogonRole(string name, params string[] privileges)
        {
            Name = name;
            m_Privileges = new HashSet<string>(privileges, StringComparer.OrdinalIgnoreCase);
        }

        public string Name { get; }

        public bool HasPrivilege(string privilegeId)
        {
            return m_Privileges.Contains(privilegeId);
        }
    }

    /// <summary>The user signed on and the role chosen.</summary>
    public class LogonUserData
    {
        public LogonUserData(User user, LogonRole logonRole)
        {
            User = user;
            LogonRole = logonRole;
        }

        public User User { get; }
        public LogonRole LogonRole { get; }
    }

    public static class LogonData
    {
        /// <summary>Whether users sign on by user name (true) or are known by their full names.</summary>
        public static bool IsUserModeEnabled { get; set; } = true;

        /// <summary>The user signed on; the host sets it at logon. Nobody signed on holds no privilege.</summary>
        public static LogonUserData CurrentUser { get; set; }

        public static bool HasPrivilege(string privilegeId)
        {
            return CurrentUser != null && CurrentUser.LogonRole != null && CurrentUser.LogonRole.HasPrivilege(privilegeId);
        }
    }
}

namespace Mivotor.Torrerix.Common.UserManagement.Core
{
    public class MissingPrivilegeException : Exception
    {
        public MissingPrivilegeException(string privilegeId)
            : base("The privilege '" + privilegeId + "' is missing.")
        {
            PrivilegeId = privilegeId;
        }

        public string PrivilegeId { get; }
    }

    public class NotInAnyAccessGroupException : Exception
    {
        public NotInAnyAccessGroupException()
            : base("The user is in no access group of the object.")
        {
        }
    }
}

namespace Mivotor.Torrerix.Common.UserManagement.Data
{
    /// <summary>Marks the namespace, which the callers import and take no type from.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Mivotor.Torrerix.Common.UserManagement.AccessControl
{
    public interface IAccessControlEntry
    {
        string AccessGroup { get; }
        string Access { get; }
    }

    public class AccessControlEntry : IAccessControlEntry
    {
        public AccessControlEntry(string accessGroup, string access)
        {
            AccessGroup = accessGroup;
            Access = access;
        }

        public string AccessGroup { get; }
        public string Access { get; }
    }

    /// <summary>Writes an access control list as "group=access;group=access" and reads it back.</summary>
    public static class AccessControlHelper
    {
        public static string AclToString(IEnumerable<IAccessControlEntry> acl)
        {
            return acl == null ? String.Empty : String.Join(";", acl.Select(e => e.AccessGroup + "=" + e.Access));
        }

        public static IEnumerable<IAccessControlEntry> StringToAcl(string text)
        {
            return (text ?? String.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .Select(parts => new AccessControlEntry(parts[0], parts.Length > 1 ? parts[1] : String.Empty))
                .ToList();
        }
    }
}
