/*
 * Process-wide services, set up once by Init: the access-rights service and security manager that
 * NuKo asks, and the communication centre through which RZ folders are sent and received. Until
 * Init has run they are null, which their callers handle.
 */
using Datev.CC.Interfaces;
using Datev.Framework.Security;
using Datev.Framework.Security.Authorization;
using Datev.Framework.WorkItemModel;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public enum InitType
    {
        Everything
    }

    public static class Globals
    {
        public static IAuthorizationService AuthorizationService { get; private set; }

        public static ISecurityManager SecurityManager { get; private set; }

        public static ICCManager CCManager { get; private set; }

        /// <summary>
        /// Everything is the only kind there is: all three services are created.
        /// </summary>
        public static void Init(WorkItem rootWorkItem, InitType initType)
        {
            AuthorizationService = new AuthorizationService();
            SecurityManager = new SecurityManager();
            CCManager = new CommunicationCentre();
        }
    }
}
