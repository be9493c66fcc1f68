/*
 * Stand-in for the sign-in and authorization service. It answers from the rights file
 * NuKoRechte.xml in the configuration folder of the PWS base component (P0000028), which holds per
 * component id whether the program may be used, the default state, the function rights
 * (role + right) and the authorization entries (role, Allow/Deny, data type, ranges):
 *
 *   <NuKoRechte>
 *     <Component Id="DALTEVO0224" ProgramAllowed="true" DefaultAuthorizationState="Deny">
 *       <Function Role="0010" Right="FullAccess" />
 *       <Entry Role="0010" AuthorizationState="Allow" DataType="ConsultantClient"
 *              ConsultantFrom="1000" ConsultantTo="4999" ClientFrom="*" ClientTo="" />
 *     </Component>
 *   </NuKoRechte>
 *
 * It evaluates no ranges itself (NuKo does) and grants nothing the file does not list: a component
 * missing from the file is not allowed and has default state Deny and no entries.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Datev.Framework.Security.DataObjectLocking;
using De.Torderel.DALTEVO.Framework.Utils;

namespace Datev.Framework.Security.Authorization
{
    public class AuthorizationService : IAuthorizationService
    {
        private const string RightsFileName = "NuKoRechte.xml";

        private readonly XElement _rights;

        public AuthorizationService()
            : this(Path.Combine(new ConfigDBNet(ConfigDBCompSpec.GetPWSSpec()).KonfigDir, RightsFileName))
        {
        }

        public AuthorizationService(string rightsFile)
        {
            _rights = XDocument.Load(rightsFile).Root;
        }

        public bool IsAllowed(ResourceInfo resourceInfo)
        {
            XElement component = Component(resourceInfo.ComponentId);
            return component != null && (bool?)component.Attribute("ProgramAllowed") == true;
        }

        public bool IsAllowed(TorderelPrincipal principal, ResourceInfo resourceInfo, string right, Context context)
        {
            string role = resourceInfo.ResourceUri.Fragment.TrimStart('#');
            return IsAllowed(resourceInfo) &&
                   Component(resourceInfo.ComponentId).Elements("Function").Any(f => (string)f.Attribute("Role") == role && (string)f.Attribute("Right") == right);
        }

        public AuthorizationInfo GetPolicies(ResourceInfo resourceInfo)
        {
            XElement component = Component(resourceInfo.ComponentId);
            if (component == null)
            {
                return new AuthorizationInfo(AuthorizationState.Deny, new AuthorizationEntry[0]);
            }
            return new AuthorizationInfo(Parse<AuthorizationState>(component, "DefaultAuthorizationState"),
                                         component.Elements("Entry").Select(ReadEntry).ToList());
        }

        public Uri GenerateResourceUriFromRole(string resource, string componentId)
        {
            return new Uri("urn:nuko:" + resource);
        }

        private XElement Component(string componentId)
        {
            return _rights.Elements("Component").FirstOrDefault(c => (string)c.Attribute("Id") == componentId);
        }

        /// <summary>
        /// A missing range attribute reads as "".
        /// </summary>
        private static AuthorizationEntry ReadEntry(XElement entry)
        {
            Func<string, string> value = name => (string)entry.Attribute(name) ?? string.Empty;
            DataDescriptor description;
            switch (Parse<AuthorizationEntryDataType>(entry, "DataType"))
            {
                case AuthorizationEntryDataType.Consultant:
                    description = new ConsultantDescriptor(value("ConsultantFrom"), value("ConsultantTo"));
                    break;
                case AuthorizationEntryDataType.ConsultantClient:
                    description = new ConsultantClientDescriptor(value("ConsultantFrom"), value("ConsultantTo"),
                                                                 value("ClientFrom"), value("ClientTo"));
                    break;
                default:
                    description = new ConsultantClientEmployeeDescriptor(value("ConsultantFrom"), value("ConsultantTo"),
                                                                         value("ClientFrom"), value("ClientTo"),
                                                                         value("EmployeeFrom"), value("EmployeeTo"));
                    break;
            }
            return new AuthorizationEntry(value("Role"), Parse<AuthorizationState>(entry, "AuthorizationState"), description);
        }

        private static T Parse<T>(XElement element, string attribute)
        {
            return (T)Enum.Parse(typeof(T), (string)element.Attribute(attribute));
        }
    }
}
