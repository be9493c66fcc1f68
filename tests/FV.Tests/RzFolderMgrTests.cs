/*
 * Checks that a request folder survives a save and reload, and checks the exact DALM command built
 * for a request. The first test copies the template to request.xml, sets every folder and order
 * property, persists them, loads the file into a new RzFolderMgr and compares value by value. The
 * second test generates a request for each recalculation flag and compares the whole command
 * string.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using De.Torderel.DALTEVO.Framework.RZ;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace FV.Tests
{
    public class RzFolderMgrTests
    {
        [Fact]
        public void PersistedRequestLoadsWithTheSameValues()
        {
            // NewRoot also points DALTEVO_ROOT at the new root, which is why its template can be
            // copied from the component's Konfig folder.
            string root = TestRequest.NewRoot();
            string file = Path.Combine(root, "request.xml");
            File.Copy(Path.Combine(root, TestRequest.Component, "Konfig", "RzQueryTest.xml"), file);
            RzFolderMgr mgr = new RzFolderMgr();
            Assert.True(mgr.InitRzFolder(file));
            RzFolder folder = mgr.CurrentRzFolder;
            folder.Id = 7;
            folder.Consultant = 4711;
            folder.Client = 101;
            folder.Definition.ComponentId = "DALTEVO0224";
            RzOrder order = folder.Orders["BuBe"];
            order.Id = 3;
            order.Consultant = 4711;
            order.Client = 101;
            order.ClientBis = 102;
            order.MonthFrom = 32024;
            order.MonthTo = 42024;
            order.MonthFromCurrentYear = false;
            order.SubsequentCalculation = true;
            order.FqResponseDBKey = "key-1";
            // This writes back to the file given to InitRzFolder, and the reload below reads that
            // same file.
            mgr.PersistProcessTaskDefinition();

            RzFolderMgr reloaded = new RzFolderMgr();
            Assert.True(reloaded.InitRzFolder(file));
            RzFolder f = reloaded.CurrentRzFolder;
            RzOrder o = f.Orders["BuBe"];
            // BasisInfo "DALM" and version "VNR=0400" were never set by the test, so they come
            // from the template.
            Assert.Equal(new object[] { 7, 4711, 101, "DALTEVO0224", "DALM", "VNR=0400" }, new object[] { f.Id, f.Consultant, f.Client, f.Definition.ComponentId, f.Definition.BasisInfo, o.Definition.Version });
            // MonthToCurrentYear was never set and comes back null. After the reload,
            // FqResponseFilename equals the FqResponseDBKey that was set.
            Assert.Equal(new object[] { 3, 4711, 101, 102, 32024, 42024, false, null, true, "key-1", "key-1" },
                new object[] { o.Id, o.Consultant, o.Client, o.ClientBis, o.MonthFrom, o.MonthTo, o.MonthFromCurrentYear, o.MonthToCurrentYear, o.SubsequentCalculation, o.FqResponseFilename, o.FqResponseDBKey });
            Assert.Equal(order.QueryCommandDALM, o.QueryCommandDALM);
            // The reloaded field metadata keeps its types: Betrag is a decimal with two places,
            // and _ABR_INTERVAL has no decimal place.
            Assert.Equal(typeof(decimal), o.FieldsByName["Betrag"].ClrType);
            Assert.Equal(2, o.FieldsByName["Betrag"].DecimalPlace);
            Assert.Null(o.FieldsByName["_ABR_INTERVAL"].DecimalPlace);
        }

        [Theory]
        [InlineData(false, "N")]
        [InlineData(true, "J")]
        public void DalmCommandCarriesVersionRecalculationMonthAndFieldCodes(bool nachberechnung, string nbw)
        {
            // The returned root is not needed; the call is made for its effects on DALTEVO_ROOT
            // and the template.
            TestRequest.NewRoot();
            TestRequest request = new TestRequest();
            string file;
            Assert.True(request.GenerateDalmQueryXmlFileAbsYear("4711", new[] { "101" }, out file, 32024, 32024, nachberechnung, true, false).OpSucceeded);
            // Each part ends with U+00A0. The month 32024 becomes "032024-032024", the flag
            // becomes NBW J or N, and one KZF part follows per field in template order.
            Assert.Equal("VNR=0400\u00A0NBW=" + nbw + "\u00A0MON=032024-032024\u00A0KZF=SBPNRPOS=1LNG=5FOR=NNB=N\u00A0KZF=SBLAPOS=1LNG=4FOR=NNB=N\u00A0"
                + "KZF=SBBETRPOS=1LNG=11FOR=NNB=J\u00A0KZF=SBVORNPOS=1LNG=30FOR=CNB=N\u00A0", request.RzFldMgr.CurrentRzFolder.Orders["BuBe"].QueryCommandDALM);
        }
    }
}
