/*
 * Holds lists of user groups and roles that VerifiedListPool hands out and reclaims; the
 * properties return the live lists, so callers fill them directly and the pool empties them on
 * return.
 */
namespace QuaroTec.NOP.UM
{
    using System.Collections.Generic;

    internal class VerifiedList
    {
        private List<UserGroup> verifiedUserGroups = new List<UserGroup>();

        /// <summary>
        /// 已验证的UserGroup列表
        /// </summary>
        public List<UserGroup> VerifiedUserGroups
        {
            get
            {
                return verifiedUserGroups;
            }
        }

        private List<Role> verifiedRoles = new List<Role>();

        /// <summary>
        /// 已验证的Role列表
        /// </summary>
        public List<Role> VerifiedRoles
        {
            get
            {
                return verifiedRoles;
            }
        }
    }
}
