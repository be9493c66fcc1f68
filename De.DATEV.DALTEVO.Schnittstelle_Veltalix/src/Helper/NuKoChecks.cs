/*
 * Wraps the NuKo authorization object. EnsureNuKo builds it for consultant and client scopes and
 * checks program access once; CanAccessConsultantClient then asks it whether a given pair may be
 * used for one of two systems.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Datev.Framework.Security;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper
{
    public static class NuKoChecks
    {
        private const string NuKoRoleConsultantClientAppWork = "0010";
        private const string NuKoRoleConsultantClientLodas = "0111";
        private const string NuKoRoleConsultantClientLug = "5101";

        private static NuKo nuKo;

        /// <summary>
        /// Must run before CanAccessConsultantClient, which uses the static field set here; a
        /// failed program check throws UnauthorizedAccessException.
        /// </summary>
        public static void EnsureNuKo()
        {
            List<AuthorizationEntryScope> scopes = new List<AuthorizationEntryScope> { AuthorizationEntryScope.Consultant, AuthorizationEntryScope.Client };

            nuKo = new NuKo(Common.PwsConfig, scopes);
            nuKo.ExtendNuKoPrincipal(Common.AppDtvConfig, scopes);

            if (!nuKo.CheckProg("DALTEVO0224"))
            {
                throw new UnauthorizedAccessException("Programm gesperrt");
            }
        }

        public static bool CanAccessConsultantClient(int consultant, int client, bool isLodas)
        {
            if (Common.LodasInstalled && isLodas)
            {
                // Both checks must pass, and the second runs only when the first succeeds; a
                // system that is not installed always yields false.
                return nuKo.CheckOB(consultant, client, "DALTEVO0224", NuKoRoleConsultantClientAppWork, ParentComponent.Datev) && nuKo.CheckOB(consultant, client, "P0000004", NuKoRoleConsultantClientLodas);
            }

            return Common.LugInstalled && !isLodas && (nuKo.CheckOB(consultant, client, "DALTEVO0224", NuKoRoleConsultantClientAppWork, ParentComponent.Datev) && nuKo.CheckOB(consultant, client, "P0000000", NuKoRoleConsultantClientLug));
        }
    }
}
