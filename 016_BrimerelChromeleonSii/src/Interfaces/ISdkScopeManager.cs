/*
 * Manages object references, takes logon credentials with CredentialsSet reporting whether they
 * were supplied, and accepts an application token string.
 */
using System.Security;

namespace Brimerel.Chromeleon.Sii.Interfaces
{
    public interface ISdkScopeManager
    {
        void AddReference(object obj);

        void RemoveReference(object obj);

        void SetLogonCredentials(string userName, SecureString password);

        bool CredentialsSet { get; }

        void SetSiiApplicationToken(string token);
    }
}
