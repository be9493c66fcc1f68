/*
 * Checks the payslip rules against small pages built inline. Each page array starts with an "@A@"
 * marker line, so the text under test sits where addresses starting with 2, such as "2:1:10",
 * point. Each case asserts what a condition, value map, sum or the splitter gives. The splitter
 * runs on a worker task with a time limit, so a split that never ends fails the test instead of
 * blocking the run.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using De.Torderel.DALTEVO.Framework.LAUD;
using Xunit;

namespace LAUD.Tests
{
    public class RuleTests
    {
        [Theory]
        [InlineData("==", "Gehalt", "  Gehalt ", false)]
        [InlineData("==", "Gehalt", "Lohn", true)]
        [InlineData("!=", "Gehalt", "Gehalt", true)]
        [InlineData("<", "B", "C", false)]        // reads "val comp text": B < C
        [InlineData(">=", "B", "C", true)]
        [InlineData("isNum", "", "1000", false)]
        [InlineData("isNum", "", "LA", true)]
        [InlineData("contains", "alt", "Gehalt", false)]
        [InlineData("containsNot", "alt", "Gehalt", true)]
        [InlineData("unknown", "x", "Gehalt", false)]
        public void ConditionComparesItsValueWithThePageText(string comp, string val, string text, bool isFalse)
        {
            // The expected flag is the result of IsFalse, so true means the condition fails; "=="
            // with "Gehalt" against "  Gehalt " is not false, so blanks around the page text do
            // not count.
            Condition condition = new Condition("c", "2:1:10", null, comp, val);
            Assert.Equal(isFalse, condition.IsFalse(new[] { "@A@", text }, new Conditions()));
        }

        [Theory]
        [InlineData("12345/678/00001", "12345")]   // number at the line start
        [InlineData("Nr 12345/678", null)]         // one separator only
        public void BNrValueMapTakesTheNumberBeforeTheSecondToLastSeparator(string line, string expected)
        {
            // With "/" as separator, "12345/678/00001" has two separators and gives the part
            // before the second-to-last one, "12345"; "Nr 12345/678" has only one and gives null.
            Assert.Equal(expected, new BNrValueMap("bnr", "2:1:60", null, "/").Value(new[] { "@A@", line }, new Conditions()));
        }

        [Theory]
        [InlineData("3.000,00|  250,00", "3.250,00")]
        [InlineData("1.234,56-", "-1.234,56")]
        [InlineData("200,00-|200,00", null)]       // zero is no value
        [InlineData("|Text|5", "5,00")]            // shorter than nk: taken whole
        [InlineData("3.000,00|   -|   .", "3.000,00")]   // a field without digits adds nothing
        public void SumValueMapAddsTheAmountsOfARowRange(string rows, string expected)
        {
            // The amounts are in German form, with a dot for thousands and a comma for decimals,
            // so the culture is set before parsing; it stays set on this thread afterwards.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The rows go behind the marker line, so the range "2-4" covers up to three of them;
            // "3.000,00" and "  250,00" add up to "3.250,00", and a trailing minus makes an amount
            // negative.
            string[] lines = new[] { "@A@" }.Concat(rows.Split('|')).ToArray();
            Assert.Equal(expected, new SumValueMap("s", "2-4:1:12", null, 2).Value(lines, new Conditions()));
        }

        [Theory]
        [InlineData("AB* 0815  ", "0815")]
        [InlineData("ABCDE* 081", null)]       // indicator near the end of the field
        public void ZusatzinfoMapReadsTheValueBehindTheIndicator(string line, string expected)
        {
            // Five blanks are appended so the ten-character field fits; "AB* 0815" gives the text
            // after the "*", while "ABCDE* 081", with the indicator further right, gives null.
            Assert.Equal(expected, new ZusatzinfoMap("z", "2:1:10", null, "1:2:4", "*").Value(new[] { "@A@", line + "     " }, new Conditions()));
        }

        [Fact]
        public void NumValueMapGivesNoNumberForAFieldWithoutDigits()
        {
            // A field holding only blanks and a minus has no digits, so it yields no number rather
            // than zero.
            Assert.Null(new NumValueMap("n", "2:1:12", null, 2).Value(new[] { "@A@", "          -" }, new Conditions()));
        }

        [Theory]
        [InlineData("3000,00|250,00", "3.250,00")]
        [InlineData("200,00|-200,00", null)]
        [InlineData("100,00|", "100,00")]          // a wage type without amount adds nothing
        public void SumAddsAFieldOverThePayslipsRows(string amounts, string expected)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The table holds the key columns the sum filters on plus a decimal betrag column; an
            // empty amount is stored as null.
            DataTable la = new DataTable();
            foreach (string key in new[] { "bnr", "mnr", "pnr", "abr-monat", "bn-kennz", "nb-kennz" })
                la.Columns.Add(key);
            la.Columns.Add("betrag", typeof(decimal));
            foreach (string amount in amounts.Split('|'))
                la.Rows.Add("1", "2", "3", "01.24", "A", null, amount == "" ? null : amount);
            // This row belongs to pnr 4, so its 999,00 must stay out of the sum for pnr 3.
            la.Rows.Add("1", "2", "4", "01.24", "A", null, "999,00");   // another payslip

            Sum sum = new Sum(XElement.Parse("<sum name='s' table='bn' base='la' field-id='betrag'/>"));
            // The key arguments pick bnr 1, mnr 2, pnr 3, month 01.24 and kennz A; 200,00 and
            // -200,00 cancel to zero, which gives null.
            Assert.Equal(expected, sum.Value(la, null, "1", "2", "3", "01.24", "A", ""));
        }

        // Pages: "A1" = an "@A@" page, "P2" = a "@P@" page with "Seite 2" in its row 27 (29 rows each), "A" = a lone "@A@" line.
        // Result: line counts of the pages, payslips separated by "|".
        [Theory]
        [InlineData("A1 A1", "29|29")]
        [InlineData("A1 P1 P2", "27|27 29")]       // a page followed by "@P@" loses its last two lines
        [InlineData("P1 P2 P3 A1", "27 27 29|29")]
        [InlineData("A1 A", "29|1")]               // printout ending in a marker line without a newline
        public void SplitterGroupsContinuationPagesIntoPayslips(string layout, string expected)
        {
            // Each two-character code becomes its marker line plus rows 2 to 29, with "Seite n" in
            // row 27, which makes 29 lines; a one-letter code becomes a lone "@A@" line, and
            // because pages are joined by newlines the last page has no trailing one.
            string text = string.Join("\n", layout.Split(' ').Select(p => p.Length == 1 ? "@A@" :
                "@" + p[0] + "@\n" + string.Join("\n", Enumerable.Range(2, 28).Select(r => r == 27 ? "Seite " + p.Substring(1) : "Zeile " + r))));

            // Running the loop on a task lets the ten-second wait below fail the test if HasMore
            // never turns false.
            Task<string> split = Task.Run(() =>
            {
                AbrechnungsSplitter splitter = new AbrechnungsSplitter(text);
                string result = "";
                while (splitter.HasMore)
                    result += (result == "" ? "" : "|") + string.Join(" ", splitter.GetNextAbrechnung().Select(p => p.Lines.Length));
                return result;
            });
            Assert.True(split.Wait(TimeSpan.FromSeconds(10)), "the splitter does not end");
            Assert.Equal(expected, split.Result);
        }
    }
}
