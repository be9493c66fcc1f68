/*
 * The roles a component grants at consultant/client and at consultant/client/employee level.
 */
namespace De.Torderel.DALTEVO.Framework.Utils
{
    public class ComponentRoles
    {
        public ComponentRoles(string componentId, string[] consultantClientRoles, string[] consultantClientEmployeeRoles)
        {
            ComponentId = componentId;
            ConsultantClientRoles = consultantClientRoles ?? new string[0];
            ConsultantClientEmployeeRoles = consultantClientEmployeeRoles ?? new string[0];
        }

        public string ComponentId { get; }

        public string[] ConsultantClientRoles { get; }

        public string[] ConsultantClientEmployeeRoles { get; }
    }

    /// <summary>
    /// The base component whose rights a check includes.
    /// </summary>
    public enum ParentComponent
    {
        Default,
        LohnBasis,
        PwsBasis,
        Datev
    }
}
