/*
 * Stand-in for the outside authorization API (namespace Datev.Framework.Security.Authorization):
 * the service interface NuKo asks, the resource it asks about, and the policies it gets back: a
 * default state and entries with a role, Allow or Deny, and consultant/client/employee ranges as
 * strings ("*" = open, "" after a number = that number). NuKo evaluates them.
 */
using System;
using System.Collections.Generic;
using Datev.Framework.Security.DataObjectLocking;

namespace Datev.Framework.Security.Authorization
{
    public interface IAuthorizationService
    {
        /// <summary>May the program (component) be used at all.</summary>
        bool IsAllowed(ResourceInfo resourceInfo);

        /// <summary>Does the user hold the right on a function resource (component and role).</summary>
        bool IsAllowed(TorderelPrincipal principal, ResourceInfo resourceInfo, string right, Context context);

        /// <summary>Default state and authorization entries of a component.</summary>
        AuthorizationInfo GetPolicies(ResourceInfo resourceInfo);

        /// <summary>Resource URI of "componentId#role".</summary>
        Uri GenerateResourceUriFromRole(string resource, string componentId);
    }

    /// <summary>
    /// What a request is about: a component, and for a function request its resource URI.
    /// </summary>
    public class ResourceInfo
    {
        private ResourceInfo(string componentId, Uri resourceUri)
        {
            ComponentId = componentId;
            ResourceUri = resourceUri;
        }

        public string ComponentId { get; }

        public Uri ResourceUri { get; }

        public static ResourceInfo CreateResourceInfoForListOfAuthorizationEntriesRequest(string componentId)
        {
            return new ResourceInfo(componentId, null);
        }

        public static ResourceInfo CreateResourceInfoForApplicationRequest(string componentId)
        {
            return new ResourceInfo(componentId, null);
        }

        /// <summary>
        /// NuKo passes false for the last argument; the stand-in does not use it.
        /// </summary>
        public static ResourceInfo CreateResourceInfoForNonOrdinalResourceRequest(string componentId, Uri resourceUri, bool option)
        {
            return new ResourceInfo(componentId, resourceUri);
        }
    }

    public enum AuthorizationState
    {
        Allow,
        Deny
    }

    public enum AuthorizationEntryDataType
    {
        Consultant,
        ConsultantClient,
        ConsultantClientEmployee
    }

    public class AuthorizationInfo
    {
        public AuthorizationInfo(AuthorizationState defaultAuthorizationState, IEnumerable<AuthorizationEntry> authorizationEntryCollection)
        {
            DefaultAuthorizationState = defaultAuthorizationState;
            AuthorizationEntryCollection = authorizationEntryCollection;
        }

        public AuthorizationState DefaultAuthorizationState { get; }

        public IEnumerable<AuthorizationEntry> AuthorizationEntryCollection { get; }
    }

    public class AuthorizationEntry
    {
        public AuthorizationEntry(string role, AuthorizationState authorizationState, DataDescriptor dataDescription)
        {
            Role = role;
            AuthorizationState = authorizationState;
            DataDescription = dataDescription;
        }

        public string Role { get; }

        public AuthorizationState AuthorizationState { get; }

        public DataDescriptor DataDescription { get; }
    }

    /// <summary>
    /// The data an entry applies to; DataType says which descriptor it is.
    /// </summary>
    public abstract class DataDescriptor
    {
        public abstract AuthorizationEntryDataType DataType { get; }
    }

    public class ConsultantDescriptor : DataDescriptor
    {
        public ConsultantDescriptor(string consultantFrom, string consultantTo)
        {
            ConsultantFrom = consultantFrom;
            ConsultantTo = consultantTo;
        }

        public override AuthorizationEntryDataType DataType => AuthorizationEntryDataType.Consultant;

        public string ConsultantFrom { get; }

        public string ConsultantTo { get; }
    }

    public class ConsultantClientDescriptor : ConsultantDescriptor
    {
        public ConsultantClientDescriptor(string consultantFrom, string consultantTo, string clientFrom, string clientTo)
            : base(consultantFrom, consultantTo)
        {
            ClientFrom = clientFrom;
            ClientTo = clientTo;
        }

        public override AuthorizationEntryDataType DataType => AuthorizationEntryDataType.ConsultantClient;

        public string ClientFrom { get; }

        public string ClientTo { get; }
    }

    public class ConsultantClientEmployeeDescriptor : ConsultantClientDescriptor
    {
        public ConsultantClientEmployeeDescriptor(string consultantFrom, string consultantTo, string clientFrom, string clientTo,
                                                  string employeeFrom, string employeeTo)
            : base(consultantFrom, consultantTo, clientFrom, clientTo)
        {
            EmployeeFrom = employeeFrom;
            EmployeeTo = employeeTo;
        }

        public override AuthorizationEntryDataType DataType => AuthorizationEntryDataType.ConsultantClientEmployee;

        public string EmployeeFrom { get; }

        public string EmployeeTo { get; }
    }
}
