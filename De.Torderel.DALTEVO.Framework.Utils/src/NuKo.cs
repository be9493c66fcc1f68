/*
 * Decides whether the current thread's user may use a component, one of its roles, or work on
 * given Berater, Mandant and PNr numbers, by asking an IAuthorizationService and evaluating the
 * authorization entries it returns. Before any check, each component involved is registered once
 * with the ISecurityManager through PrvExtendNukoPrincipal, which also registers the base
 * components of the components listed in the built-in tables. The CheckOB overloads build a map
 * from component id to role, adding base components with role "0101" where the tables or the
 * ParentComponent argument call for it. IsInRole then requires every component in that map to pass
 * CheckProg and its entries. CheckProg results and fetched policies are cached per component id
 * for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Datev.Framework.Security;
using Datev.Framework.Security.Authorization;
using Datev.Framework.Security.DataObjectLocking;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    /// <summary>
    /// All caches are plain Dictionary and List fields with no locking, and each instance keeps its
    /// own registrations and cached results.
    /// </summary>
    public class NuKo
    {
        #region Private

        /// <summary>
        /// Private copy of the scopes given to the constructor. PrvExtendNukoPrincipal reads
        /// element 0 and ORs in the rest, so the list must not be empty once an authorization
        /// service is present.
        /// </summary>
        private readonly List<AuthorizationEntryScope> _authorizationToCheck;
        private readonly IAuthorizationService _authorizationService;
        private readonly ISecurityManager _securityManager;
        /// <summary>
        /// When these three are null, the Get... helpers below build a new ResourceInfo for each
        /// request. When they are set, the same object is returned whatever component id is asked
        /// for.
        /// </summary>
        private readonly IDictionary<string, ResourceInfo> _resourceInfos;
        private readonly ResourceInfo _resourceInforForApplication;
        private readonly ResourceInfo _resourceInfoForFunction;
        /// <summary>
        /// Set once in the constructor. It selects which of the Lohn and PWS tables apply in the
        /// hierarchy and role-map logic.
        /// </summary>
        private readonly bool _isLohnCompact;
        /// <summary>
        /// Captured from Thread.CurrentPrincipal in Init, so these reflect the principal at
        /// construction time, not at check time.
        /// </summary>
        private string _struserName = null;
        private string _strauthenticationType = null;
        /// <summary>
        /// Component ids already passed to ISecurityManager.ExtendPrincipal, so each id is
        /// registered at most once per instance.
        /// </summary>
        private List<string> _extendedNukoPrincipals = null;
        /// <summary>
        /// Filled by InitLohnComponentDictionarys and keyed by component id. The keys decide which
        /// base components get registered, and the role arrays decide when base components join a
        /// role check.
        /// </summary>
        private Dictionary<string, ComponentRoles> _LohnComponents;
        private Dictionary<string, ComponentRoles> _LohnCompactComponents;
        private Dictionary<string, ComponentRoles> _PWSComponents;
        private Dictionary<string, ComponentRoles> _PWSCompactComponents;
        /// <summary>
        /// Policies per component id from GetPolicies, reused by every IsInRole overload until
        /// ReloadNukoEntries clears them.
        /// </summary>
        private IDictionary<string, AuthorizationInfo> _componentAuthorizationInfos;
        /// <summary>
        /// First CheckProg answer per component id. Nothing in the class clears it.
        /// </summary>
        private IDictionary<string, bool> _componentProgramAllowedCache;

        /// <summary>
        /// Pairs the outcome of a range check with the state of the entry that produced it. Callers
        /// read only Allowed.
        /// </summary>
        private class CheckAuthorizationEntriesResult
        {
            public CheckAuthorizationEntriesResult(bool allowed, AuthorizationState authorizationState)
            {
                Allowed = allowed;
                AuthorizationState = authorizationState;
            }

            public bool Allowed { get; private set; }
            public AuthorizationState AuthorizationState { get; private set; }
        }

        /// <summary>
        /// An entry with this role is checked against every requested role, but only when its data
        /// type matches the kind of check being made.
        /// </summary>
        private const string GlobalNukoRole = "0000";
        #endregion

        #region Public

        /// <summary>
        /// Uses the global services and leaves the resource-info fields null, so requests are built
        /// per component. Init runs first, and the lookup tables, _isLohnCompact and
        /// _extendedNukoPrincipals must all exist before PrvExtendNukoPrincipal runs, because its
        /// hierarchy step reads them. A null list throws in the foreach.
        /// </summary>
        public NuKo(ConfigDBNet myComponent, List<AuthorizationEntryScope> authorizationToCheck)
        {
            Init();
            _authorizationService = Globals.AuthorizationService;
            _securityManager = Globals.SecurityManager;
            _authorizationToCheck = new List<AuthorizationEntryScope>();
            // Copying the list means later changes to the caller's list do not affect this
            // instance.
            foreach (AuthorizationEntryScope entryScope in authorizationToCheck)
            {
                _authorizationToCheck.Add(entryScope);
            }
            _isLohnCompact = IsLohnCompact();
            InitLohnComponentDictionarys();
            _extendedNukoPrincipals = new List<string>();
            // Registers the owning component and, through the hierarchy step, its base components.
            // A failed Result is discarded here.
            PrvExtendNukoPrincipal(myComponent, _authorizationToCheck);
        }

        /// <summary>
        /// Null services fall back to the globals, while null resource infos stay null and are then
        /// built on demand. Order of initialization matches the other constructor for the same
        /// reasons.
        /// </summary>
        public NuKo(IConfigDBNet myComponent, List<AuthorizationEntryScope> authorizationToCheck,
                    IAuthorizationService authorizationService, ISecurityManager securityManager,
                    IDictionary<string, ResourceInfo> resourceInfos, ResourceInfo resourceInforForApplication,
                    ResourceInfo resourceInfoForFunction)
        {
            Init();
            if (authorizationService != null)
            {
                _authorizationService = authorizationService;
            }
            else
            {
                _authorizationService = Globals.AuthorizationService;
            }
            if (securityManager != null)
            {
                _securityManager = securityManager;
            }
            else
            {
                _securityManager = Globals.SecurityManager;
            }
            _resourceInfos = resourceInfos;
            _resourceInforForApplication = resourceInforForApplication;
            _resourceInfoForFunction = resourceInfoForFunction;
            _authorizationToCheck = new List<AuthorizationEntryScope>();
            foreach (AuthorizationEntryScope entryScope in authorizationToCheck)
            {
                _authorizationToCheck.Add(entryScope);
            }
            _isLohnCompact = IsLohnCompact();
            InitLohnComponentDictionarys();
            _extendedNukoPrincipals = new List<string>();
            PrvExtendNukoPrincipal(myComponent, _authorizationToCheck);
        }

        /// <summary>
        /// Reads the identity once. The caches are created here because both constructors call this
        /// before anything can use them.
        /// </summary>
        private void Init()
        {
            IIdentity nukoIdentity = Thread.CurrentPrincipal.Identity;
            _strauthenticationType = nukoIdentity.AuthenticationType;
            _struserName = nukoIdentity.Name;
            _componentAuthorizationInfos = new Dictionary<string, AuthorizationInfo>();
            _componentProgramAllowedCache = new Dictionary<string, bool>();
        }

        /// <summary>
        /// With no injected map, one request per id is created. An injected map is returned whole
        /// and componentIds is ignored, so IsInRole will index it with every id in its role map,
        /// including the added base components, and throws KeyNotFoundException for any id the map
        /// lacks.
        /// </summary>
        private IDictionary<string, ResourceInfo> GetResourceInfos(IEnumerable<string> componentIds)
        {
            if (_resourceInfos == null)
            {
                Dictionary<string, ResourceInfo> resourceInfos = new Dictionary<string, ResourceInfo>();
                foreach (string componentId in componentIds)
                {
                    resourceInfos.Add(componentId,
                                      ResourceInfo.CreateResourceInfoForListOfAuthorizationEntriesRequest(componentId));
                }
                return resourceInfos;
            }
            return _resourceInfos;
        }

        private ResourceInfo GetResourceInforForApplication(string componentId)
        {
            if (_resourceInforForApplication == null)
            {
                return ResourceInfo.CreateResourceInfoForApplicationRequest(componentId);
            }
            return _resourceInforForApplication;
        }

        /// <summary>
        /// Without an injected request, the resource is the component id and role joined by "#",
        /// for example P0000028 and role 0101 give "P0000028#0101". The service turns that into a
        /// resource URI before the request is built.
        /// </summary>
        private ResourceInfo GetResourceInfoForFunction(string componentId, string roleId)
        {
            if (_resourceInfoForFunction == null)
            {
                string resource = componentId + "#" + roleId;
                return ResourceInfo.CreateResourceInfoForNonOrdinalResourceRequest(componentId,
                                                                                   _authorizationService.
                                                                                       GenerateResourceUriFromRole(
                                                                                           resource, componentId),
                                                                                   false);
            }
            return _resourceInfoForFunction;
        }

        /// <summary>
        /// Returns false without caching when no service exists. Otherwise the component is
        /// registered before IsAllowed is asked, and the first answer is cached, so later policy
        /// changes are not seen by this instance.
        /// </summary>
        public bool CheckProg(string strComponentID)
        {
            if (_authorizationService == null)
            {
                return false;
            }
            if (_componentProgramAllowedCache.ContainsKey(strComponentID))
            {
                return _componentProgramAllowedCache[strComponentID];
            }
            PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);
            ResourceInfo resourceInfoForApplication = GetResourceInforForApplication(strComponentID);
            bool isAllowed = _authorizationService.IsAllowed(resourceInfoForApplication);
            if (!_componentProgramAllowedCache.ContainsKey(strComponentID))
            {
                _componentProgramAllowedCache.Add(strComponentID, isAllowed);
            }
            return isAllowed;
        }

        /// <summary>
        /// The program check comes first, so a component the user may not use never has its role
        /// queried. The role result itself is not cached and asks for "FullAccess" on the function
        /// resource.
        /// </summary>
        public bool CheckRole(string strComponentID, string strRole)
        {
            if (_authorizationService == null)
            {
                return false;
            }
            if (CheckProg(strComponentID) == false)
            {
                return false;
            }
            PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);
            ResourceInfo resourceInfoForFunction = GetResourceInfoForFunction(strComponentID, strRole);
            return _authorizationService.IsAllowed((TorderelPrincipal) null, resourceInfoForFunction, "FullAccess",
                                                   (Context) null);
        }

        /// <summary>
        /// Only the component itself goes into the role map; no base components are added for a
        /// Berater-only check.
        /// </summary>
        public bool CheckOB(int iBerater, string strComponentID, string strRole)
        {
            if (_authorizationService == null)
            {
                return false;
            }
            // Registration here is repeated inside IsInRole and CheckProg, but the
            // _extendedNukoPrincipals check makes the later calls return early.
            PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);
            IDictionary<string, string> componentRoles = new Dictionary<string, string>();
            componentRoles.Add(strComponentID, strRole);
            return IsInRole(componentRoles, Berater: iBerater);
        }

        /// <summary>
        /// Same as the overload below with ParentComponent.Default, so base components are added
        /// only when the tables list strRole for this component.
        /// </summary>
        public bool CheckOB(int iBerater, int iMandant, string strComponentID, string strRole)
        {
            if (_authorizationService == null)
            {
                return false;
            }
            PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);
            IDictionary<string, string> componentRoles = GetComponentRolesConsultantClient(strComponentID, strRole,
                                                                                           ParentComponent.Default);
            return IsInRole(componentRoles, iBerater, iMandant);
        }

        /// <summary>
        /// nukoParent can force base components into the check. PwsBasis for a component found in
        /// the Lohn table of the current mode throws ArgumentException.
        /// </summary>
        public bool CheckOB(int iBerater, int iMandant, string strComponentID, string strRole,
                            ParentComponent nukoParent)
        {
            if (_authorizationService == null)
            {
                return false;
            }
            PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);
            IDictionary<string, string> componentRoles = GetComponentRolesConsultantClient(strComponentID, strRole,
                                                                                           nukoParent);
            return IsInRole(componentRoles, iBerater, iMandant);
        }

        /// <summary>
        /// Employee-level check with ParentComponent.Default; the role map holds a list of roles
        /// per component so a base component can be matched on more than one role.
        /// </summary>
        public bool CheckOB(int iBerater, int iMandant, int iMitarbeiter, string strComponentID, string strRole)
        {
            if (_authorizationService == null)
            {
                return false;
            }
            PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);
            IDictionary<string, IList<string>> componentRoles = GetComponentRolesConsultantClientEmployee(
                strComponentID,
                strRole,
                ParentComponent.Default);
            return IsInRole(componentRoles, iBerater, iMandant, iMitarbeiter);
        }

        /// <summary>
        /// Same as above, with nukoParent able to add base components or to throw for Lohn-table
        /// components given PwsBasis.
        /// </summary>
        public bool CheckOB(int iBerater, int iMandant, int iMitarbeiter, string strComponentID, string strRole,
                            ParentComponent nukoParent)
        {
            if (_authorizationService == null)
            {
                return false;
            }
            PrvExtendNukoPrincipal(strComponentID, string.Empty, _authorizationToCheck);
            IDictionary<string, IList<string>> componentRoles = GetComponentRolesConsultantClientEmployee(
                strComponentID,
                strRole,
                nukoParent);
            return IsInRole(componentRoles, iBerater, iMandant, iMitarbeiter);
        }

        /// <summary>
        /// Public entry to register another component and its base components with the scopes given
        /// here instead of those from the constructor.
        /// </summary>
        public Result ExtendNuKoPrincipal(ConfigDBNet componantToAdd, List<AuthorizationEntryScope> authorizationToCheck)
        {
            return PrvExtendNukoPrincipal(componantToAdd, authorizationToCheck);
        }

        /// <summary>
        /// Clears only the cached policies, so the next IsInRole refetches entries. CheckProg
        /// answers and the set of registered components stay as they are.
        /// </summary>
        public void ReloadNukoEntries()
        {
            _componentAuthorizationInfos.Clear();
        }
        #endregion
        public string UserName
        {
            get { return _struserName; }
        }

        public string AuthenticationType
        {
            get { return _strauthenticationType; }
        }

        /// <summary>
        /// Compact mode is detected by whether a ConfigDBNet for LOHN_BASIS_COMPACT_ID can be
        /// constructed. Any exception from the constructor is swallowed and means not compact.
        /// </summary>
        private bool IsLohnCompact()
        {
            ConfigDBNet lohnComponent = null;
            try
            {
                lohnComponent = new ConfigDBNet(new ConfigDBCompSpec(LOHN_BASIS_COMPACT_ID, "Data", "1.0"));
            }
            catch
            {
            }
            return lohnComponent != null;
        }

        #region Privat

        /// <summary>
        /// Turns the From and To strings into an inclusive range and tests Checkvalue against it.
        /// "*" as From means 0, "*" as To or "*" with empty To means Int32.MaxValue, and an empty
        /// To after a number means that single value. For a Deny entry the result is inverted, so
        /// true means the value lies outside the denied range. Example: From "1000", To "" gives
        /// 1000..1000, so 1000 yields true for Allow and false for Deny. An unparsable bound
        /// returns false before the inversion, for either state.
        /// </summary>
        private bool CheckRange(string From, string To, int Checkvalue, AuthorizationState AuthState)
        {
            var bRetval = false;
            // These starting values are always overwritten by one of the branches or by TryParse
            // before use.
            int iFrom = Int32.MaxValue;
            int iTo = -1;
            //Check From Wert
            if (From == "*")
            {
                iFrom = 0;
            }
            else if (Int32.TryParse(From, out iFrom) == false)
            {
                return false;
            }
            //Check To Wert
            if (To == "*" || (From == "*" && To == string.Empty))
            {
                iTo = Int32.MaxValue;
            }
            else if (To == string.Empty && iFrom >= 0 && iFrom < Int32.MaxValue)
            {
                iTo = iFrom;
            }
            else if (Int32.TryParse(To, out iTo) == false)
            {
                return false;
            }
            //Check
            bRetval = (iFrom <= Checkvalue && iTo >= Checkvalue ? true : false);
            if (AuthState == AuthorizationState.Deny)
            {
                bRetval = (bRetval == true ? false : true);
            }
            return bRetval;
        }

        /// <summary>
        /// The component starts as allowed if its DefaultAuthorizationState is Allow. A matching
        /// Allow entry can only turn false into true, and is skipped once true. A matching Deny
        /// entry whose check fails returns false at once. The results of all components are ORed,
        /// but a component that fails CheckProg or a Deny entry ends the whole check with false.
        /// </summary>
        private bool IsInRole(IDictionary<string, string> componentRoles, int Berater)
        {
            bool bRetval = false;
            if (componentRoles.Count == 0)
            {
                throw new ArgumentOutOfRangeException("Es wurde keine Role angegeben", "Role");
            }
            // Out-of-range numbers throw instead of returning false, so callers must validate or
            // catch ArgumentOutOfRangeException.
            if (Berater < 1000 || Berater > 9999999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }
            // Requests are gathered before the loop so an injected map is read once for all
            // components.
            IDictionary<string, ResourceInfo> resourceInfos = GetResourceInfos(componentRoles.Keys);
            foreach (var componentRole in componentRoles)
            {
                if (CheckProg(componentRole.Key) == false)
                {
                    return false;
                }
                AuthorizationInfo authorizationEntries;
                bool authorizationEntriesConsultantAllowed;
                // Cached policies are used as they are; only ReloadNukoEntries forces a new
                // GetPolicies call.
                if (_componentAuthorizationInfos.ContainsKey(componentRole.Key))
                {
                    authorizationEntries = _componentAuthorizationInfos[componentRole.Key];
                }
                else
                {
                    // The component is registered with the security manager before its policies
                    // are requested.
                    PrvExtendNukoPrincipal(componentRole.Key, string.Empty, _authorizationToCheck);
                    ResourceInfo resourceInfo = resourceInfos[componentRole.Key];
                    authorizationEntries = _authorizationService.GetPolicies(resourceInfo);
                    _componentAuthorizationInfos.Add(componentRole.Key, authorizationEntries);
                }
                authorizationEntriesConsultantAllowed = authorizationEntries.DefaultAuthorizationState == AuthorizationState.Allow;
                foreach (AuthorizationEntry Entry in authorizationEntries.AuthorizationEntryCollection)
                {
                    try
                    {
                        // An entry matches by exact role, or by the global role when its data type
                        // is Consultant. A role-matched entry of any other type makes
                        // CheckAuthEntry throw ArgumentException.
                        if (componentRole.Value == Entry.Role ||
                            (Entry.Role == GlobalNukoRole &&
                             Entry.DataDescription != null &&
                             Entry.DataDescription.DataType == AuthorizationEntryDataType.Consultant))
                        {
                            if (Entry.AuthorizationState == AuthorizationState.Allow)
                            {
                                if (!authorizationEntriesConsultantAllowed)
                                {
                                    authorizationEntriesConsultantAllowed = CheckAuthEntry(Entry, Berater).Allowed;
                                }
                            }
                            else
                            {
                                // A failed Deny check means the Berater lies inside the denied
                                // range, which vetoes the whole request regardless of other
                                // components.
                                if (!CheckAuthEntry(Entry, Berater).Allowed)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    catch (ArgumentException AEx)
                    {
                        throw new ArgumentOutOfRangeException(
                            "Die übergebene Role kann nicht auf Berater geprüft werden",
                            AEx);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(
                            "Bei der Auswertung der Einträge der Nutzungskontrolle ist ein Fehler aufgetreten.", ex);
                    }
                }
                // OR across components: one allowed component is enough, provided no earlier
                // component returned false.
                bRetval |= authorizationEntriesConsultantAllowed;
            }
            return bRetval;
        }

        /// <summary>
        /// Same algorithm as the Berater overload, with Mandant also range-checked, and the global
        /// role matching only entries of type ConsultantClient.
        /// </summary>
        private bool IsInRole(IDictionary<string, string> componentRoles, int Berater, int Mandant)
        {
            bool bRetval = false;
            if (componentRoles.Count == 0)
            {
                throw new ArgumentOutOfRangeException("Es wurde keine Role angegeben", "Role");
            }
            if (Berater < 1000 || Berater > 9999999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }
            if (Mandant < 1 || Mandant > 99999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }
            IDictionary<string, ResourceInfo> resourceInfos = GetResourceInfos(componentRoles.Keys);
            foreach (var componentRole in componentRoles)
            {
                if (CheckProg(componentRole.Key) == false)
                {
                    return false;
                }
                AuthorizationInfo authorizationEntries;
                bool authorizationEntriesConsultantClientAllowed;
                if (_componentAuthorizationInfos.ContainsKey(componentRole.Key))
                {
                    authorizationEntries = _componentAuthorizationInfos[componentRole.Key];
                }
                else
                {
                    PrvExtendNukoPrincipal(componentRole.Key, string.Empty, _authorizationToCheck);
                    ResourceInfo resourceInfo = resourceInfos[componentRole.Key];
                    authorizationEntries = _authorizationService.GetPolicies(resourceInfo);
                    _componentAuthorizationInfos.Add(componentRole.Key, authorizationEntries);
                }
                authorizationEntriesConsultantClientAllowed =
                    authorizationEntries.DefaultAuthorizationState == AuthorizationState.Allow;
                foreach (AuthorizationEntry Entry in authorizationEntries.AuthorizationEntryCollection)
                {
                    try
                    {
                        // With base components added by GetComponentRolesConsultantClient, the
                        // same loop runs for the component and for each base component with role
                        // "0101".
                        if (componentRole.Value == Entry.Role ||
                            (Entry.Role == GlobalNukoRole &&
                             Entry.DataDescription != null &&
                             Entry.DataDescription.DataType == AuthorizationEntryDataType.ConsultantClient))
                        {
                            if (Entry.AuthorizationState == AuthorizationState.Allow)
                            {
                                if (!authorizationEntriesConsultantClientAllowed)
                                {
                                    authorizationEntriesConsultantClientAllowed =
                                        CheckAuthEntry(Entry, Berater, Mandant).Allowed;
                                }
                            }
                            else
                            {
                                // A Deny entry vetoes only when both Berater and Mandant lie
                                // inside its ranges; see the two-number CheckAuthEntry.
                                if (!CheckAuthEntry(Entry, Berater, Mandant).Allowed)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    catch (ArgumentException AEx)
                    {
                        throw new ArgumentOutOfRangeException(
                            "Die übergebene Role kann nicht auf Berater/Mandant geprüft werden",
                            AEx);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(
                            "Bei der Auswertung der Einträge der Nutzungskontrolle ist ein Fehler aufgetreten.", ex);
                    }
                }
                bRetval |= authorizationEntriesConsultantClientAllowed;
            }
            return bRetval;
        }

        /// <summary>
        /// Each component carries a list of roles, and the global role matches entries of type
        /// ConsultantClientEmployee or ConsultantClient. The CheckAuthEntry overload is picked by
        /// the entry's data type. Here the Allow outcome is kept directly in bRetval across all entries
        /// and components, and default Allow is ORed in after each component.
        /// </summary>
        private bool IsInRole(IDictionary<string, IList<string>> componentRoles, int Berater, int Mandant, int PNr)
        {
            bool bRetval = false;

            if (componentRoles.Count == 0)
            {
                throw new ArgumentOutOfRangeException("Es wurde keine Role angegeben", "Role");
            }
            if (Berater < 1000 || Berater > 9999999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }
            if (Mandant < 1 || Mandant > 99999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }
            // This PNr check rejects 0 before CheckAuthEntry is ever reached.
            if (PNr < 1 || PNr > 99999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "PNr");
            }
            IDictionary<string, ResourceInfo> resourceInfos = GetResourceInfos(componentRoles.Keys);
            foreach (var componentRole in componentRoles)
            {
                if (CheckProg(componentRole.Key) == false)
                {
                    return false;
                }
                AuthorizationInfo authorizationEntries;
                bool authorizationEntriesConsultantClientAllowed;
                if (_componentAuthorizationInfos.ContainsKey(componentRole.Key))
                {
                    authorizationEntries = _componentAuthorizationInfos[componentRole.Key];
                }
                else
                {
                    PrvExtendNukoPrincipal(componentRole.Key, string.Empty, _authorizationToCheck);
                    ResourceInfo resourceInfo = resourceInfos[componentRole.Key];
                    authorizationEntries = _authorizationService.GetPolicies(resourceInfo);
                    _componentAuthorizationInfos.Add(componentRole.Key, authorizationEntries);
                }
                authorizationEntriesConsultantClientAllowed =
                    authorizationEntries.DefaultAuthorizationState == AuthorizationState.Allow;
                foreach (AuthorizationEntry entry in authorizationEntries.AuthorizationEntryCollection)
                {
                    try
                    {
                        // Contains on the role list lets a base component such as LOHN_BASIS_ID
                        // match either "0101" or LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE.
                        if (componentRole.Value.Contains(entry.Role) ||
                            (entry.Role == GlobalNukoRole &&
                             entry.DataDescription != null &&
                             (entry.DataDescription.DataType == AuthorizationEntryDataType.ConsultantClientEmployee ||
                              entry.DataDescription.DataType == AuthorizationEntryDataType.ConsultantClient)))
                        {
                            if (entry.AuthorizationState == AuthorizationState.Allow)
                            {
                                // DataDescription is read here for role-matched entries too. A
                                // null description raises NullReferenceException, which the
                                // general catch below wraps.
                                if (entry.DataDescription.DataType == AuthorizationEntryDataType.ConsultantClient)
                                {
                                    // An Allow entry makes bRetval true if the default already
                                    // allows it or the entry's ranges contain the numbers, and it
                                    // never turns true back into false.
                                    bRetval = (authorizationEntriesConsultantClientAllowed ||
                                               CheckAuthEntry(entry, Berater, Mandant).Allowed) || bRetval;
                                }
                                else
                                {
                                    bRetval = (authorizationEntriesConsultantClientAllowed ||
                                               CheckAuthEntry(entry, Berater, Mandant, PNr).Allowed) || bRetval;
                                }
                            }
                            else
                            {
                                bool denyPassed;
                                if (entry.DataDescription.DataType == AuthorizationEntryDataType.ConsultantClient)
                                {
                                    denyPassed = CheckAuthEntry(entry, Berater, Mandant).Allowed;
                                }
                                else
                                {
                                    denyPassed = CheckAuthEntry(entry, Berater, Mandant, PNr).Allowed;
                                }
                                // A failing Deny entry ends the whole check with false, before
                                // later entries or components are looked at.
                                if (denyPassed == false)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    catch (ArgumentException exception)
                    {
                        throw new ArgumentOutOfRangeException(
                            "Die übergebene Role kann nicht auf Berater/Mandant/Personalnummer geprüft werden",
                            exception);
                    }
                    catch (Exception exception)
                    {
                        throw new Exception(
                            "Bei der Auswertung der Einträge der Nutzungskontrolle ist ein Fehler aufgetreten.",
                            exception);
                    }
                }
                bRetval |= authorizationEntriesConsultantClientAllowed;
            }
            return bRetval;
        }

        /// <summary>
        /// Validates again because it is also the place that casts the description. Only
        /// Consultant-typed entries are accepted; the result is CheckRange on the consultant bounds
        /// with the entry's own state.
        /// </summary>
        private CheckAuthorizationEntriesResult CheckAuthEntry(AuthorizationEntry Entry, int Berater)
        {
            var checkAuthorizationEntriesResult = (CheckAuthorizationEntriesResult) null;
            if (Berater < 1000 || Berater > 9999999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }
            if (Entry == null)
            {
                throw new ArgumentException("Entry darf nicht Null sein.", "Entry");
            }
            // A null DataDescription throws NullReferenceException here, which the caller wraps in
            // a plain Exception.
            if (Entry.DataDescription.DataType == AuthorizationEntryDataType.Consultant)
            {
                var consultantDescriptor = (ConsultantDescriptor) Entry.DataDescription;
                checkAuthorizationEntriesResult = new CheckAuthorizationEntriesResult(
                    CheckRange(consultantDescriptor.ConsultantFrom, consultantDescriptor.ConsultantTo, Berater,
                               Entry.AuthorizationState), Entry.AuthorizationState);
            }
            else
            {
                throw new ArgumentException("Entry.Description muss vom Typ 'ConsultantClientDescriptor' sein.", "Entry");
            }
            return checkAuthorizationEntriesResult;
        }

        /// <summary>
        /// For Deny, CheckRange already returns true when a value is outside its range, so the OR
        /// passes if either Berater or Mandant escapes the denied area. The deny bites only when
        /// both lie inside. For Allow, both must lie inside. Example: Deny with consultants 1000 to
        /// 1999 and clients "*": Berater 1500 with Mandant 7 gives false, while Berater 2500 gives
        /// true.
        /// </summary>
        private CheckAuthorizationEntriesResult CheckAuthEntry(AuthorizationEntry Entry, int Berater, int Mandant)
        {
            var checkAuthorizationEntriesResult = (CheckAuthorizationEntriesResult)null;
            if (Berater < 1000 || Berater > 9999999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }
            if (Mandant < 1 || Mandant > 99999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }
            if (Entry == null)
            {
                throw new ArgumentException("Entry darf nicht Null sein.", "Entry");
            }
            if (Entry.DataDescription.DataType == AuthorizationEntryDataType.ConsultantClient)
            {
                var consultantClientDescriptor = (ConsultantClientDescriptor)Entry.DataDescription;
                if (Entry.AuthorizationState == AuthorizationState.Deny)
                {
                    checkAuthorizationEntriesResult = new CheckAuthorizationEntriesResult((CheckRange(consultantClientDescriptor.ConsultantFrom, consultantClientDescriptor.ConsultantTo, Berater, Entry.AuthorizationState) || CheckRange(consultantClientDescriptor.ClientFrom, consultantClientDescriptor.ClientTo, Mandant, Entry.AuthorizationState)), Entry.AuthorizationState);
                }
                else
                {
                    checkAuthorizationEntriesResult = new CheckAuthorizationEntriesResult((CheckRange(consultantClientDescriptor.ConsultantFrom, consultantClientDescriptor.ConsultantTo, Berater, Entry.AuthorizationState) && CheckRange(consultantClientDescriptor.ClientFrom, consultantClientDescriptor.ClientTo, Mandant, Entry.AuthorizationState)), Entry.AuthorizationState);
                }
            }
            else
            {
                throw new ArgumentException("Entry.Description muss vom Typ 'ConsultantClientDescriptor' sein.", "Entry");
            }
            return checkAuthorizationEntriesResult;
        }

        /// <summary>
        /// Three-part version of the rule above: a Deny entry fails only when Berater, Mandant and
        /// PNr all lie inside its ranges, and an Allow entry passes only when all three do.
        /// </summary>
        private CheckAuthorizationEntriesResult CheckAuthEntry(AuthorizationEntry Entry, int Berater, int Mandant, int PNr)
        {
            var checkAuthorizationEntriesResult = (CheckAuthorizationEntriesResult)null;
            if (Berater < 1000 || Berater > 9999999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1000 - 9999999)", "Berater");
            }
            if (Mandant < 1 || Mandant > 99999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "Mandant");
            }
            if (PNr < 0 || PNr > 99999)
            {
                throw new ArgumentOutOfRangeException("Wert außerhalb des gütligen Bereichs (1 - 99999)", "PNr");
            }
            if (Entry == null)
            {
                throw new ArgumentException("Entry darf nicht Null sein.", "Entry");
            }
            if (Entry.DataDescription.DataType == AuthorizationEntryDataType.ConsultantClientEmployee)
            {
                var consultantClientEmployeeDescriptor = (ConsultantClientEmployeeDescriptor)Entry.DataDescription;
                if (Entry.AuthorizationState == AuthorizationState.Deny)
                {
                    checkAuthorizationEntriesResult = new CheckAuthorizationEntriesResult(((CheckRange(consultantClientEmployeeDescriptor.ConsultantFrom, consultantClientEmployeeDescriptor.ConsultantTo, Berater, Entry.AuthorizationState) || CheckRange(consultantClientEmployeeDescriptor.ClientFrom, consultantClientEmployeeDescriptor.ClientTo, Mandant, Entry.AuthorizationState)) || CheckRange(consultantClientEmployeeDescriptor.EmployeeFrom, consultantClientEmployeeDescriptor.EmployeeTo, PNr, Entry.AuthorizationState)), Entry.AuthorizationState);
                }
                else
                {
                    checkAuthorizationEntriesResult = new CheckAuthorizationEntriesResult(((CheckRange(consultantClientEmployeeDescriptor.ConsultantFrom, consultantClientEmployeeDescriptor.ConsultantTo, Berater, Entry.AuthorizationState) && CheckRange(consultantClientEmployeeDescriptor.ClientFrom, consultantClientEmployeeDescriptor.ClientTo, Mandant, Entry.AuthorizationState)) && CheckRange(consultantClientEmployeeDescriptor.EmployeeFrom, consultantClientEmployeeDescriptor.EmployeeTo, PNr, Entry.AuthorizationState)), Entry.AuthorizationState);
                }
            }
            else
            {
                throw new ArgumentException("Entry.Description muss vom Typ 'ConsultantClientEmployeeDescriptor' sein.", "Entry");
            }
            return checkAuthorizationEntriesResult;
        }

        /// <summary>
        /// Registers using the component's own id and RegVersion.
        /// </summary>
        private Result PrvExtendNukoPrincipal(IConfigDBNet myComponent, List<AuthorizationEntryScope> authorizationToCheck)
        {
            return PrvExtendNukoPrincipal(myComponent.ComponentId, myComponent.RegVersion, authorizationToCheck);
        }

        /// <summary>
        /// The Result starts as failed and is marked succeeded after registering, or when the id
        /// was registered before. The hierarchy step runs in every case, even without a service.
        /// </summary>
        private Result PrvExtendNukoPrincipal(string ComponentId, string RegVersion, List<AuthorizationEntryScope> authorizationToCheck)
        {
            var result = new Result(false, string.Empty);
            if (_authorizationService == null)
            {
                result.OpSucceeded = false;
                result.ErrMsg = "NuKo: Authentication Type incorrect or CurrentPrincipal no NukoPrincipal!";
            }
            else
            {
                if (_extendedNukoPrincipals.Contains(ComponentId))
                {
                    result.OpSucceeded = true;
                }
                else
                {
                    // The scopes are combined with the | operator, so a list of
                    // ConsultantAuthorization and ConsultantClientAuthorization is registered as
                    // one combined value. Index 0 is read unconditionally, so an empty list throws
                    // ArgumentOutOfRangeException.
                    AuthorizationEntryScope authorizationEntryScope = authorizationToCheck[0];
                    for (int i = 1; i < authorizationToCheck.Count; i++)
                    {
                        authorizationEntryScope |= authorizationToCheck[i];
                    }
                    _securityManager.ExtendPrincipal(ComponentId, string.Empty, RegVersion, authorizationEntryScope);
                    // The id is recorded only after ExtendPrincipal returns, so a call that throws
                    // leaves it unrecorded and it will be tried again next time.
                    _extendedNukoPrincipals.Add(ComponentId);
                    result.OpSucceeded = true;
                }
            }
            ExtendPrincipalsInHierarchie(ComponentId);
            return result;
        }

        /// <summary>
        /// Walks one level up and recurses through PrvExtendNukoPrincipal, so chains register
        /// fully. Example in non-compact mode: P0000004 is in _LohnComponents, so LOHN_BASIS_ID is
        /// registered; that id is in _PWSComponents, so PWS_BASIS_ID follows; PWS_BASIS_ID is in no
        /// table, so the chain stops. The PWS rule applies in both modes.
        /// </summary>
        private void ExtendPrincipalsInHierarchie(string componentId)
        {
            if (_LohnComponents.ContainsKey(componentId) && !_isLohnCompact)
            {
                PrvExtendNukoPrincipal(LOHN_BASIS_ID, "1.0", new List<AuthorizationEntryScope>(new[] { AuthorizationEntryScope.ConsultantAuthorization, AuthorizationEntryScope.ConsultantClientAuthorization }));
            }
            if (_LohnCompactComponents.ContainsKey(componentId) && _isLohnCompact)
            {
                PrvExtendNukoPrincipal(LOHN_BASIS_COMPACT_ID, "1.0", new List<AuthorizationEntryScope>(new[] { AuthorizationEntryScope.ConsultantAuthorization, AuthorizationEntryScope.ConsultantClientAuthorization }));
            }
            if (_PWSComponents.ContainsKey(componentId) || _PWSCompactComponents.ContainsKey(componentId))
            {
                PrvExtendNukoPrincipal(PWS_BASIS_ID, "1.0", new List<AuthorizationEntryScope>(new[] { AuthorizationEntryScope.ConsultantAuthorization, AuthorizationEntryScope.ConsultantClientAuthorization }));
            }
        }

        /// <summary>
        /// Keys come from each ComponentRoles' ComponentId. Dictionary.Add throws on a repeated id,
        /// so an id may sit in several tables, as P0000011 does, but only once per table.
        /// </summary>
        private void InitLohnComponentDictionarys()
        {
            //Lohn Componenten
            _LohnComponents = new Dictionary<string, ComponentRoles>();
            ComponentRoles ComponentRoles = new ComponentRoles("P0000000", new string[] { "5101" }, new string[] { "8101" });
            _LohnComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000004", new string[] { "0111" }, new string[] { "0112" });
            _LohnComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000007", new string[] { "0101" }, new string[] { LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
            _LohnComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000011", new string[] { "8001" }, new string[] { "9001" });
            _LohnComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            //Lohn Compact Componenten
            _LohnCompactComponents = new Dictionary<string, ComponentRoles>();
            ComponentRoles = new ComponentRoles("P0000041", new string[] { "5101" }, new string[] { "8101" });
            _LohnCompactComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000042", new string[] { "0111" }, new string[] { "0112" });
            _LohnCompactComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000011", new string[] { "8001" }, new string[] { "9001" });
            _LohnCompactComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            //PWS Componenten
            _PWSComponents = new Dictionary<string, ComponentRoles>();
            // The base ids are themselves keys in the PWS tables; this is what lets
            // ExtendPrincipalsInHierarchie climb from the Lohn bases to PWS_BASIS_ID.
            ComponentRoles = new ComponentRoles(LOHN_BASIS_ID, new string[] { "0101" }, new string[] { LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
            _PWSComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000003", new string[] { "5001" }, new string[] { "8001" });
            _PWSComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000021", new string[] { "0101", "2001", "2101", "2801", "5001", "5101", "5201", "5301", "5401", "5501", "5601", "5701", "2301", "1A01", "0801" }, new string[] { "0201", "3801", "1801", "1901" });
            _PWSComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000053", new string[] { "0101" }, null);
            _PWSComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            ComponentRoles = new ComponentRoles("P0000065", new string[] { "0101" }, null);
            _PWSComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
            //PWS Compact Componenten
            _PWSCompactComponents = new Dictionary<string, ComponentRoles>();
            ComponentRoles = new ComponentRoles(LOHN_BASIS_COMPACT_ID, new string[] { "0101" }, new string[] { LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
            _PWSCompactComponents.Add(ComponentRoles.ComponentId, ComponentRoles);
        }

        /// <summary>
        /// Starts with the requested component and role. If the component's Lohn-table entry lists
        /// strRole, or nukoParent is LohnBasis, it adds the Lohn base of the current mode and
        /// PWS_BASIS_ID with "0101". If the component's PWS-table entry lists strRole, or
        /// nukoParent is PwsBasis, it adds PWS_BASIS_ID. Example in non-compact mode: an id in no
        /// table with LohnBasis gives three entries: the id with strRole, LOHN_BASIS_ID with "0101"
        /// and PWS_BASIS_ID with "0101".
        /// </summary>
        private IDictionary<string, string> GetComponentRolesConsultantClient(string strComponentID, string strRole, ParentComponent nukoParent)
        {
            if (((_isLohnCompact && _LohnCompactComponents.ContainsKey(strComponentID)) || (!_isLohnCompact && _LohnComponents.ContainsKey(strComponentID))) && nukoParent == ParentComponent.PwsBasis)
            {
                throw new ArgumentException("nukoParent hat für diese Komponente einen unzulässigen Wert. Diese Komponente hat als Parent die Lohn Basis.");
            }
            // Dictionary.Add throws ArgumentException for a repeated key, so at most one of the
            // branches that add PWS_BASIS_ID may match, and strComponentID must not be one of the
            // base ids it adds.
            IDictionary<string, string> componentRoles = new Dictionary<string, string>();
            componentRoles.Add(strComponentID, strRole);
            if (!_isLohnCompact)
            {
                if ((_LohnComponents.ContainsKey(strComponentID) && _LohnComponents[strComponentID].ConsultantClientRoles.Contains(strRole)) || nukoParent == ParentComponent.LohnBasis)
                {
                    componentRoles.Add(LOHN_BASIS_ID, "0101");
                    componentRoles.Add(PWS_BASIS_ID, "0101");
                }
            }
            if (_isLohnCompact)
            {
                if ((_LohnCompactComponents.ContainsKey(strComponentID) && _LohnCompactComponents[strComponentID].ConsultantClientRoles.Contains(strRole)) || nukoParent == ParentComponent.LohnBasis)
                {
                    componentRoles.Add(LOHN_BASIS_COMPACT_ID, "0101");
                    componentRoles.Add(PWS_BASIS_ID, "0101");
                }
            }
            // && binds tighter than ||, so nukoParent == PwsBasis is enough on its own. The table
            // indexer runs only after the matching ContainsKey succeeded for the same mode, so it
            // cannot miss.
            if (((!_isLohnCompact && _PWSComponents.ContainsKey(strComponentID)) || (_isLohnCompact && _PWSCompactComponents.ContainsKey(strComponentID))) && (_isLohnCompact ? _PWSCompactComponents : _PWSComponents)[strComponentID].ConsultantClientRoles.Contains(strRole) || nukoParent == ParentComponent.PwsBasis)
            {
                componentRoles.Add(PWS_BASIS_ID, "0101");
            }
            return componentRoles;
        }

        /// <summary>
        /// Same rules as GetComponentRolesConsultantClient, but reads
        /// ConsultantClientEmployeeRoles. The Lohn base is given both "0101" and
        /// LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE, so either kind of entry on it can match.
        /// </summary>
        private IDictionary<string, IList<string>> GetComponentRolesConsultantClientEmployee(string strComponentID, string strRole, ParentComponent nukoParent)
        {
            if (((_isLohnCompact && _LohnCompactComponents.ContainsKey(strComponentID)) || (!_isLohnCompact && _LohnComponents.ContainsKey(strComponentID))) && nukoParent == ParentComponent.PwsBasis)
            {
                throw new ArgumentException("nukoParent hat für diese Komponente einen unzulässigen Wert. Diese Komponente hat als Parent die Lohn Basis.");
            }
            IDictionary<string, IList<string>> componentRoles = new Dictionary<string, IList<string>>();
            // Each value is a role list so IsInRole can test membership with Contains.
            componentRoles.Add(strComponentID, new[] { strRole });
            if (!_isLohnCompact)
            {
                if ((_LohnComponents.ContainsKey(strComponentID) && _LohnComponents[strComponentID].ConsultantClientEmployeeRoles.Contains(strRole)) || nukoParent == ParentComponent.LohnBasis)
                {
                    componentRoles.Add(LOHN_BASIS_ID, new[] { "0101", NuKo.LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
                    componentRoles.Add(PWS_BASIS_ID, new[] { "0101" });
                }
            }
            if (_isLohnCompact)
            {
                if ((_LohnCompactComponents.ContainsKey(strComponentID) && _LohnCompactComponents[strComponentID].ConsultantClientEmployeeRoles.Contains(strRole)) || nukoParent == ParentComponent.LohnBasis)
                {
                    componentRoles.Add(LOHN_BASIS_COMPACT_ID, new[] { "0101", NuKo.LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE });
                    componentRoles.Add(PWS_BASIS_ID, new[] { "0101" });
                }
            }
            if (((!_isLohnCompact && _PWSComponents.ContainsKey(strComponentID)) || (_isLohnCompact && _PWSCompactComponents.ContainsKey(strComponentID))) && (_isLohnCompact ? _PWSCompactComponents : _PWSComponents)[strComponentID].ConsultantClientEmployeeRoles.Contains(strRole) || nukoParent == ParentComponent.PwsBasis)
            {
                componentRoles.Add(PWS_BASIS_ID, new[] { "0101" });
            }
            return componentRoles;
        }

        #endregion

        #region Public

        /// <summary>
        /// The two CONSULTANTCLIENT role constants hold "0101", the same role the role-map builders
        /// assign to base components as a literal.
        /// </summary>
        public const string PWS_BASIS_ID = "P0000028";
        public const string PWS_BASIS_CONSULTANTCLIENT_ROLE = "0101";
        public const string LOHN_BASIS_ID = "P0000030";
        public const string LOHN_BASIS_COMPACT_ID = "P0000047";
        public const string LOHN_BASIS_CONSULTANTCLIENT_ROLE = "0101";
        public const string LOHN_BASIS_CONSULTANTCLIENTEMPLOYEE_ROLE = "0102";

        #endregion
    }
}
