// Stand-in for the platform's privilege check: the logged-on user holds the privileges the host
// grants; asking for any other throws MissingPrivilegeException.
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Common.UserManagement.Core;

namespace Mivotor.Torrerix.Data
{
    public static partial class AccessCheck
    {
        /// <summary>The privileges of the logged-on user; the host fills it at logon.</summary>
        public static ISet<string> GrantedPrivileges { get; } = new HashSet<string>(StringComparer.Ordinal);

        public static void CheckPrivilege(IDataItem item, string privilege)
        {
            if (!GrantedPrivileges.Contains(privilege))
                throw new MissingPrivilegeException(privilege);
        }
    }
}
