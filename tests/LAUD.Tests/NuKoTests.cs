/*
 * Evaluates NuKo authorization over a rights XML file that each test writes to its own temporary
 * file. xUnit creates a new class instance per test, so every test gets a fresh _rightsFile, which
 * Dispose deletes. Component and Entry build the XML elements, and NuKoFor wraps them in
 * NuKoRechte before building the NuKo. ShippedRightsFileGrantsSomePairs instead uses the
 * parameterless AuthorizationService.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Datev.Framework.Security;
using Datev.Framework.Security.Authorization;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace LAUD.Tests
{
    /// <summary>
    /// NuKo's rules evaluated over the rights-file authorization stand-in (stubs/Security). The
    /// configuration root is read through ConfigDBNet, so these run apart from the TempRoot tests.
    /// </summary>
    [Collection("DALTEVO_ROOT")]
    public class NuKoTests : IDisposable
    {
        /// <summary>
        /// Checks are configured for two scopes, consultant and client.
        /// </summary>
        private static readonly List<AuthorizationEntryScope> Scopes =
            new List<AuthorizationEntryScope> { AuthorizationEntryScope.Consultant, AuthorizationEntryScope.Client };

        private readonly string _rightsFile = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(_rightsFile);
        }

        private static NuKo NewNuKo(IAuthorizationService service)
        {
            return new NuKo(new ConfigDBNet(ConfigDBCompSpec.GetPWSSpec()), Scopes, service, new SecurityManager(), null, null, null);
        }

        private NuKo NuKoFor(params string[] components)
        {
            // The file is overwritten on every call, so only the components passed in the last
            // call count.
            File.WriteAllText(_rightsFile, "<NuKoRechte>" + string.Concat(components) + "</NuKoRechte>");
            return NewNuKo(new AuthorizationService(_rightsFile));
        }

        private static string Component(string id, string entries = "", bool program = true, string defaultState = "Deny")
        {
            // bool.ToString gives "True" or "False", so it is lowercased to the "true" or "false"
            // form used in the attribute.
            return $"<Component Id='{id}' ProgramAllowed='{program.ToString().ToLower()}' DefaultAuthorizationState='{defaultState}'>{entries}</Component>";
        }

        /// <summary>
        /// An entry defaults to any client ("*" with an empty upper bound) and any employee.
        /// </summary>
        private static string Entry(string role, string state, string consultantFrom, string consultantTo, string clientFrom = "*", string clientTo = "",
                                    string type = "ConsultantClient")
        {
            return $"<Entry Role='{role}' AuthorizationState='{state}' DataType='{type}' ConsultantFrom='{consultantFrom}' ConsultantTo='{consultantTo}' " +
                   $"ClientFrom='{clientFrom}' ClientTo='{clientTo}' EmployeeFrom='*' EmployeeTo='' />";
        }

        /// <summary>The shipped rights file, asked as NuKoChecks asks for the 005 program.</summary>
        [Theory]
        [InlineData(4711, 101, true)]
        [InlineData(1001, 2, false)]
        [InlineData(5000, 1, false)]
        public void ShippedRightsFileGrantsSomePairs(int consultant, int client, bool expected)
        {
            NuKo nuKo = NewNuKo(new AuthorizationService());
            Assert.True(nuKo.CheckProg("DALTEVO0224"));
            // A pair counts as granted only if both checks pass: DALTEVO0224 with role 0010 and
            // parent Datev, and the given system component with its role, for each of the two
            // systems.
            foreach (var system in new[] { new[] { "P0000004", "0111" }, new[] { "P0000000", "5101" } })
            {
                Assert.Equal(expected, nuKo.CheckOB(consultant, client, "DALTEVO0224", "0010", ParentComponent.Datev) &&
                                       nuKo.CheckOB(consultant, client, system[0], system[1]));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ProgramCheckGatesEveryCheck(bool programAllowed)
        {
            // Even with DefaultAuthorizationState Allow, a component whose program is not allowed
            // fails CheckOB as well as CheckProg.
            NuKo nuKo = NuKoFor(Component("DALTEVO0224", program: programAllowed, defaultState: "Allow"));
            Assert.Equal(programAllowed, nuKo.CheckProg("DALTEVO0224"));
            Assert.Equal(programAllowed, nuKo.CheckOB(1000, 1, "DALTEVO0224", "0010"));
        }

        [Theory]
        [InlineData("0010", "1000", "4999", "*", "", 1500, 7, true)]
        [InlineData("0010", "1000", "4999", "*", "", 5000, 7, false)]
        [InlineData("0010", "*", "", "*", "", 9999999, 99999, true)]
        [InlineData("0010", "1500", "", "7", "", 1500, 7, true)]
        [InlineData("0010", "*", "*", "3", "5", 1000, 6, false)]
        [InlineData("0010", "x", "*", "*", "", 1500, 7, false)]
        [InlineData("0000", "1000", "4999", "*", "", 1500, 7, true)]
        [InlineData("0011", "1000", "4999", "*", "", 1500, 7, false)]
        public void AllowEntryGrantsItsRanges(string role, string consultantFrom, string consultantTo, string clientFrom, string clientTo,
                                              int consultant, int client, bool expected)
        {
            // The cases show what the data bears out. "*" with an empty upper bound matches
            // 9999999/99999. A lone lower bound matches that exact number (1500, 7). Client 6
            // falls outside 3–5. The non-numeric bound "x" grants nothing. An entry for role 0000
            // grants a check for role 0010, but one for 0011 does not.
            NuKo nuKo = NuKoFor(Component("DALTEVO0224", Entry(role, "Allow", consultantFrom, consultantTo, clientFrom, clientTo)));
            Assert.Equal(expected, nuKo.CheckOB(consultant, client, "DALTEVO0224", "0010"));
        }

        /// <summary>A Deny entry vetoes only the numbers inside all its ranges, at consultant/client and employee level.</summary>
        [Theory]
        [InlineData("Allow", 1001, 2, true, false)]
        [InlineData("Allow", 1001, 3, true, true)]
        [InlineData("Deny", 1002, 3, true, false)]
        [InlineData("Allow", 1001, 2, false, false)]
        [InlineData("Allow", 1001, 3, false, true)]
        [InlineData("Deny", 1002, 3, false, false)]
        public void DenyEntryVetoesItsRanges(string defaultState, int consultant, int client, bool employeeLevel, bool expected)
        {
            string type = employeeLevel ? "ConsultantClientEmployee" : "ConsultantClient";
            // The Deny entry covers consultant 1001, client 2 only. Under default Allow, 1001/2 is
            // refused and 1001/3 passes; under default Deny, 1002/3 is refused. The employee-level
            // cases ask for employee 1 and get the same results.
            NuKo nuKo = NuKoFor(Component("DALTEVO0224", Entry("0010", "Deny", "1001", "", "2", "", type), defaultState: defaultState));
            Assert.Equal(expected, employeeLevel
                                       ? nuKo.CheckOB(consultant, client, 1, "DALTEVO0224", "0010")
                                       : nuKo.CheckOB(consultant, client, "DALTEVO0224", "0010"));
        }

        /// <summary>Base components join the check by the role tables or the parent given; each must pass its program check.</summary>
        [Theory]
        [InlineData("P0000004", "0111", ParentComponent.Default, "", true)]
        [InlineData("P0000004", "0111", ParentComponent.Default, "P0000030", false)]
        [InlineData("P0000004", "0111", ParentComponent.Default, "P0000028", false)]
        [InlineData("P0000004", "0112", ParentComponent.Default, "P0000030", true)]
        [InlineData("DALTEVO0224", "0010", ParentComponent.LohnBasis, "P0000030", false)]
        [InlineData("DALTEVO0224", "0010", ParentComponent.PwsBasis, "P0000028", false)]
        [InlineData("DALTEVO0224", "0010", ParentComponent.Datev, "P0000028", true)]
        public void BaseComponentsJoinTheCheck(string componentId, string role, ParentComponent parent, string refusedBase, bool expected)
        {
            // Each base component has an Allow entry for role 0101 and is program-allowed unless
            // it is the refused one. For P0000004, refusing either base fails role 0111, but
            // refusing P0000030 leaves role 0112 passing. For DALTEVO0224, LohnBasis fails when
            // P0000030 is refused, PwsBasis fails when P0000028 is refused, and Datev passes when
            // P0000028 is refused.
            NuKo nuKo = NuKoFor(Component(componentId, Entry(role, "Allow", "*", "")),
                                Component("P0000030", Entry("0101", "Allow", "*", ""), refusedBase != "P0000030"),
                                Component("P0000028", Entry("0101", "Allow", "*", ""), refusedBase != "P0000028"));
            Assert.Equal(expected, nuKo.CheckOB(1000, 1, componentId, role, parent));
        }
    }
}
