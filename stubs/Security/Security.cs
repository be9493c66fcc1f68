/*
 * Stand-in for the outside security framework (namespace Datev.Framework.Security): the scopes a
 * component is registered with, the security manager that registers it, and the principal type
 * NuKo names. The security manager is a plain stand-in: registering grants nothing; what may be
 * used is answered by the AuthorizationService from its rights file alone.
 */
using System;

namespace Datev.Framework.Security
{
    /// <summary>
    /// Scopes of authorization entries a component is registered for; combined with |.
    /// </summary>
    [Flags]
    public enum AuthorizationEntryScope
    {
        Consultant = 1,
        Client = 2,
        ConsultantAuthorization = 4,
        ConsultantClientAuthorization = 8
    }

    public interface ISecurityManager
    {
        void ExtendPrincipal(string componentId, string instance, string regVersion, AuthorizationEntryScope scope);
    }

    /// <summary>
    /// Registering a component with the principal is a no-op here.
    /// </summary>
    public class SecurityManager : ISecurityManager
    {
        public void ExtendPrincipal(string componentId, string instance, string regVersion, AuthorizationEntryScope scope)
        {
        }
    }

    /// <summary>
    /// The signed-in user's principal; NuKo passes only null.
    /// </summary>
    public class TorderelPrincipal
    {
    }
}

namespace Datev.Framework.Security.DataObjectLocking
{
    /// <summary>
    /// Lock context of a rights query; NuKo passes only null.
    /// </summary>
    public class Context
    {
    }
}
