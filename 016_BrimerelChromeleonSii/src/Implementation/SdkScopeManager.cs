/*
 * Ties the SDK logon to the lifetime of the objects that use it. AddReference logs on when the
 * first object registers and credentials are known, and RemoveReference logs off once the last one
 * is gone. The reference set and the credentials change only under one lock. Credentials set after
 * the first AddReference take effect only when the count has dropped back to zero.
 */
using System.Collections.Generic;
using System.Security;
using Brimerel.Chromeleon.Sii.Interfaces;
using Brimerel.Chromeleon.Sii.Properties;
using Brimerel.Chromeleon.Sii.Utilities;

namespace Brimerel.Chromeleon.Sii.Implementation
{
    /// <summary>
    /// Counts the objects that use the SDK: the first one logs on with the credentials (when set),
    /// the last one logs off again.
    /// </summary>
    internal class SdkScopeManager : ISdkScopeManager
    {
        private readonly object m_Lock = new object();
        /// <summary>
        /// A set, so adding the same object twice counts once, and a single Remove ends its
        /// reference.
        /// </summary>
        private readonly HashSet<object> m_References = new HashSet<object>();
        private readonly ICmSdkProxy m_CmSdk = new CmSdkProxy();
        private string m_UserName;
        private SecureString m_Password;

        public void AddReference(object obj)
        {
            lock (m_Lock)
            {
                // Logon runs before the add, so if Logon throws, the object is not counted.
                if (m_References.Count == 0 && CredentialsSet)
                {
                    m_CmSdk.Logon.Logon(m_UserName, m_Password);
                }

                m_References.Add(obj);
            }
        }

        public void RemoveReference(object obj)
        {
            lock (m_Lock)
            {
                // Logs off only when the object was registered, the set is now empty and the SDK
                // reports a session; removing an unknown object changes nothing.
                if (m_References.Remove(obj) && m_References.Count == 0 && m_CmSdk.Logon.IsLoggedOn)
                {
                    m_CmSdk.Logon.Logoff();
                }
            }
        }

        public void SetLogonCredentials(string userName, SecureString password)
        {
            lock (m_Lock)
            {
                // Credentials can be set only once. A null user name leaves them counted as not
                // set.
                if (CredentialsSet)
                {
                    throw new SiiControlException(Resource.ERR_CredentialsSetAgain);
                }

                m_UserName = userName;
                m_Password = password;
            }
        }

        public bool CredentialsSet
        {
            get { return m_UserName != null; }
        }

        public void SetSiiApplicationToken(string token)
        {
            SiiApplicationToken = token;
        }

        internal string SiiApplicationToken { get; private set; }
    }
}
